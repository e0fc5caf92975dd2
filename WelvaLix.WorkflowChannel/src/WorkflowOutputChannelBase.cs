/*
 * Keeps the target address and via URI for the workflow output channels built on it, and gives
 * them a WCF channel lifecycle with no work of its own. OnOpen, OnClose and OnAbort do nothing.
 * Each Begin form runs its synchronous step first and returns an already completed result, which
 * the matching End form passes to CompletedAsyncResult.End.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WelvaLix.WorkflowChannel
{
    /// <summary>
    /// Base of the workflow channels: the address they send to. Opening and closing have no work
    /// of their own.
    /// </summary>
    public abstract class WorkflowOutputChannelBase : ChannelBase
    {
        private EndpointAddress remoteAddress;
        private Uri via;

        /// <summary>
        /// Both values are stored as given and only read back through RemoteAddress and Via.
        /// </summary>
        protected WorkflowOutputChannelBase(ChannelManagerBase factory, EndpointAddress remoteAddress, Uri via)
            : base(factory)
        {
            this.remoteAddress = remoteAddress;
            this.via = via;
        }

        public EndpointAddress RemoteAddress
        {
            get { return remoteAddress; }
        }

        public Uri Via
        {
            get { return via; }
        }

        protected override void OnAbort()
        {
        }

        /// <summary>
        /// The close runs before the result object is built, so the result can be handed back
        /// already complete and OnEndClose only has to end it.
        /// </summary>
        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            OnClose(timeout);
            return new CompletedAsyncResult(callback, state);
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            OnOpen(timeout);
            return new CompletedAsyncResult(callback, state);
        }

        protected override void OnClose(TimeSpan timeout)
        {
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            CompletedAsyncResult.End(result);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            CompletedAsyncResult.End(result);
        }

        protected override void OnOpen(TimeSpan timeout)
        {
        }
    }
}
