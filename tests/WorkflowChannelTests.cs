/*
 * Tests the workflow transport channel and WfHelper.Run, which turns a WorkflowApplication into a
 * reply Message. Request builds a request channel from a CustomBinding that holds only
 * WorkflowTransportBindingElement. Run loads XAML built by Workflow and hands it the request as
 * _inMessage. The Run test covers an _outMessage reply, an empty reply, a fault from an unhandled
 * exception and a timeout.
 */
using System;
using System.Activities;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WelvaLix.WorkflowChannel;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The channels of the workflow transport, running workflows stored in the
    /// repository with category 1.
    /// </summary>
    public class WorkflowChannelTests
    {
        /// <summary>
        /// Format template: {0} is the class name, {1} holds extra member properties and {2} the
        /// body activity. Every workflow gets the _inMessage input; the s and ssc prefixes let
        /// members and expressions name System and channel types.
        /// </summary>
        private const string Header = @"<Activity x:Class=""Test.{0}"" xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:s=""clr-namespace:System;assembly=mscorlib"" xmlns:ssc=""clr-namespace:System.ServiceModel.Channels;assembly=System.ServiceModel"">
  <x:Members>
    <x:Property Name=""_inMessage"" Type=""InArgument(ssc:Message)"" />
    {1}
  </x:Members>
  {2}
</Activity>";

        /// <summary>
        /// For example, Workflow("Run", "", body) gives a Test.Run activity with only _inMessage as
        /// a member and the given body.
        /// </summary>
        public static string Workflow(string name, string members, string body)
        {
            return string.Format(Header, name, members, body);
        }

        private static Message Request(string address)
        {
            // The factory and then the channel are opened before Request is sent. An address with
            // another scheme throws ArgumentException within this method.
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

            // Only the start of the message is fixed; the rest is not checked.
            Assert.StartsWith("The scheme http specified in address is not supported.", error.Message);
        }

        private static Message Run(string body, string members = "", UnhandledExceptionAction onError = UnhandledExceptionAction.Terminate, int seconds = 60)
        {
            var request = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "urn:test/Process", "order 42");
            using (var xaml = new MemoryStream(Encoding.UTF8.GetBytes(Workflow("Run", members, body))))
            {
                // _inMessage gets the same request object that WfHelper.Run receives. The empty
                // reply's action comes from it, so urn:test/Process gives
                // urn:test/ProcessResponse.
                var application = new WorkflowApplication(ActivityXamlServices.Load(xaml), new Dictionary<string, object> { { "_inMessage", request } });
                // The handler's result decides what happens to an unhandled exception: Terminate
                // makes Run return a fault, while Abort leaves the workflow never completing.
                application.OnUnhandledException = e => onError;
                return WfHelper.Run(application, TimeSpan.FromSeconds(seconds), request);
            }
        }

        [Fact]
        public void Run_replies_with_the_out_message_an_empty_reply_or_a_fault()
        {
            // The VB expression reads the request body and prefixes it, so order 42 comes back as
            // echo: order 42 under the action urn:test/Done.
            var reply = Run(@"<Assign x:TypeArguments=""ssc:Message"" To=""[_outMessage]"" Value=""[Message.CreateMessage(_inMessage.Version, &quot;urn:test/Done&quot;, &quot;echo: &quot; + _inMessage.GetBody(Of String)())]"" />",
                @"<x:Property Name=""_outMessage"" Type=""OutArgument(ssc:Message)"" />");
            Assert.Equal("urn:test/Done", reply.Headers.Action);
            Assert.Equal("echo: order 42", reply.GetBody<string>());

            // Without _outMessage the reply is an empty, non-fault message.
            var empty = Run(@"<WriteLine Text=""no reply"" />");
            Assert.Equal("urn:test/ProcessResponse", empty.Headers.Action);
            Assert.False(empty.IsFault);

            var fault = Run(@"<Throw Exception=""[New InvalidOperationException(&quot;order refused&quot;)]"" />");
            Assert.True(fault.IsFault);
            // The fault's reason text is the thrown exception's message.
            Assert.Equal("order refused", MessageFault.CreateFault(fault, int.MaxValue).Reason.GetMatchingTranslation().Text);

            // An aborted workflow never completes: the wait ends with the timeout.
            Assert.Throws<TimeoutException>(() => Run(@"<Throw Exception=""[New InvalidOperationException(&quot;order refused&quot;)]"" />", onError: UnhandledExceptionAction.Abort, seconds: 2));
        }
    }
}
