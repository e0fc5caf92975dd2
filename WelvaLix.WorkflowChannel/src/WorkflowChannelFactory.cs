/*
 * Creates the client channels for the workflow transport. It checks each target address against
 * the binding element's scheme and builds a WorkflowOutputChannel or a WorkflowRequestChannel
 * depending on the requested channel shape. Opening does no work, so the asynchronous open
 * completes at once.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel;

namespace WelvaLix.WorkflowChannel
{
    public class WorkflowChannelFactory<TChannel> : ChannelFactoryBase<TChannel>
    {
        public WorkflowTransportBindingElement RouterTransportBindingElement
        {
            get { return _element; }
        }

        WorkflowTransportBindingElement _element = null;
        BindingContext _context = null;

        /// <summary>
        /// Only the two-argument constructor sets _element, which OnCreateChannel and
        /// RouterTransportBindingElement read.
        /// </summary>
        public WorkflowChannelFactory()
        {
        }

        public WorkflowChannelFactory(WorkflowTransportBindingElement element, BindingContext context)
            : base(context.Binding)
        {
            _element = element;
            _context = context;
        }

        protected override TChannel OnCreateChannel(EndpointAddress address, Uri via)
        {
            if (!string.Equals(address.Uri.Scheme, _element.Scheme, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException(
                    string.Format("The scheme {0} specified in address is not supported.", address.Uri.Scheme),
                    "remoteAddress");
            }
            
            // The casts through object are needed because TChannel is an open generic type. The
            // typeof checks guarantee the cast holds at runtime.
            if (typeof(TChannel) == typeof(IOutputChannel))
                return (TChannel)(object)new WorkflowOutputChannel(this, address, via);
            if (typeof(TChannel) == typeof(IRequestChannel))
                return (TChannel)(object)new WorkflowRequestChannel(this, address, via);
            
            throw new InvalidOperationException("Cannot create a channel. Only IOutputChannel and IRequestChannel are supported.");
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            // The open is done synchronously, and CompletedAsyncResult hands back a result that is
            // already complete to the caller.
            OnOpen(timeout);

            return new CompletedAsyncResult(callback, state);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            CompletedAsyncResult.End(result);
        }
        
        protected override void OnOpen(TimeSpan timeout)
        {
        }

        protected override void OnClosed()
        {
            base.OnClosed();
        }
    }
}
