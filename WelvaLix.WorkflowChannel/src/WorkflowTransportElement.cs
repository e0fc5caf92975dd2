/*
 * Lets a custom binding in a config file set the workflow transport's repository connection
 * string, and turns the element into a WorkflowTransportBindingElement that carries it.
 * CreateBindingElement builds the element and runs it through ApplyConfiguration.
 * ApplyConfiguration copies the resolved string, so the fallback setting is applied there as well.
 */
using System;
using System.Configuration;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace WelvaLix.WorkflowChannel
{
    /// <summary>
    /// Configuration element of the workflow transport, for a custom binding in a config file.
    /// Without a repositoryConnectionString attribute the LocalRepository2ConnectionString
    /// setting is used.
    /// </summary>
    public class WorkflowTransportElement : BindingElementExtensionElement
    {
        [ConfigurationProperty("repositoryConnectionString")]
        public string RepositoryConnectionString
        {
            get
            {
                string value = (string)base["repositoryConnectionString"];
                // A missing attribute and an empty one are treated alike: both give the setting's
                // value instead.
                return string.IsNullOrEmpty(value) ? WelvaLix.WorkflowChannel.Properties.Settings.Default.LocalRepository2ConnectionString : value;
            }
            set { base["repositoryConnectionString"] = value; }
        }

        public override Type BindingElementType
        {
            get { return typeof(WorkflowTransportBindingElement); }
        }

        public override void ApplyConfiguration(BindingElement bindingElement)
        {
            // The cast expects a WorkflowTransportBindingElement; any other binding element type
            // throws InvalidCastException.
            base.ApplyConfiguration(bindingElement);
            ((WorkflowTransportBindingElement)bindingElement).RepositoryConnectionString = RepositoryConnectionString;
        }

        protected override BindingElement CreateBindingElement()
        {
            WorkflowTransportBindingElement bindingElement = new WorkflowTransportBindingElement();
            ApplyConfiguration(bindingElement);
            return bindingElement;
        }
    }
}
