/*
 * Configures the workflow transport for a binding, with "net.wf" as its address scheme and
 * RepositoryConnectionString as the database the workflow XAML is read from. It only builds
 * client-side factories, for IOutputChannel and IRequestChannel, and it refuses listeners and
 * manual addressing.
 */
using System;
using System.ServiceModel.Channels;

namespace WelvaLix.WorkflowChannel
{
    public class WorkflowTransportBindingElement : TransportBindingElement
    {
        public string RepositoryConnectionString { get; set; }

        public WorkflowTransportBindingElement() { }

        /// <summary>
        /// The copy constructor carries the connection string forward, so a clone made while
        /// building the binding still reaches the channels.
        /// </summary>
        public WorkflowTransportBindingElement(WorkflowTransportBindingElement elementToBeCloned)
            : base(elementToBeCloned)
        {
            this.RepositoryConnectionString = elementToBeCloned.RepositoryConnectionString;
        }

        public override string Scheme
        {
            get { return "net.wf"; }
        }

        public override BindingElement Clone()
        {
            return new WorkflowTransportBindingElement(this);
        }

        public override T GetProperty<T>(BindingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            return base.GetProperty<T>(context);
        }

        public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
        {
            // The answer doesn't depend on the context, and the same check guards
            // BuildChannelFactory.
            return typeof(TChannel) == typeof(IOutputChannel) || typeof(TChannel) == typeof(IRequestChannel);
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            return false;
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            if (!CanBuildChannelFactory<TChannel>(context))
            {
                throw new InvalidOperationException(string.Format("ChannelTypeNotSupported - {0}",
                    typeof(TChannel).Name));
            }
            // Manual addressing is rejected because WorkflowRequestChannel always applies
            // RemoteAddress to outgoing messages.
            if (ManualAddressing)
            {
                throw new InvalidOperationException("ManualAddressingNotSupported");
            }
            return new WorkflowChannelFactory<TChannel>(this, context);
        }

        /// <summary>
        /// No listener is ever built, in agreement with CanBuildChannelListener returning false.
        /// </summary>
        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            throw new NotSupportedException("Listener is not supported");
        }
    }

}
