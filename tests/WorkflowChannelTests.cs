using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WelvaLix.WorkflowChannel;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// 004's jobs: channels of the workflow transport, running workflows stored in the
    /// repository with category 1.
    /// </summary>
    public class WorkflowChannelTests
    {
        private const string Header = @"<Activity x:Class=""Test.{0}"" xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:ssc=""clr-namespace:System.ServiceModel.Channels;assembly=System.ServiceModel"">
  <x:Members>
    <x:Property Name=""_inMessage"" Type=""InArgument(ssc:Message)"" />
    {1}
  </x:Members>
  {2}
</Activity>";

        public static string Workflow(string name, string members, string body)
        {
            return string.Format(Header, name, members, body);
        }

        private static Message Request(string address)
        {
            var factory = new CustomBinding(new WorkflowTransportBindingElement { RepositoryConnectionString = Repository.ConnectionString }).BuildChannelFactory<IRequestChannel>();
            factory.Open();
            var channel = factory.CreateChannel(new EndpointAddress(address));
            channel.Open();
            return channel.Request(Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "urn:test/Process", "order 42"));
        }

        [Fact]
        public void An_address_of_another_scheme_is_refused()
        {
            var error = Assert.Throws<ArgumentException>(() => Request("http://localhost/workflow.svc?xaml=Test.ByPass"));

            Assert.StartsWith("The scheme http specified in address is not supported.", error.Message);
        }
    }
}
