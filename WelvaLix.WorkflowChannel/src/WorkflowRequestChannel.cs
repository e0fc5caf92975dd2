/*
 * Request-reply channel that answers each request by running a workflow from the repository
 * instead of sending anything over a network. The synchronous Request uses
 * WfHelper.WorkflowInvoker. BeginRequest and EndRequest go through a WorkflowApplication, and
 * EndRequest recovers the request from the async result.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WelvaLix.WorkflowChannel
{
    public class WorkflowRequestChannel : WorkflowOutputChannelBase, IRequestChannel
    {
        private string connectionString = null;

        internal WorkflowRequestChannel(ChannelManagerBase factory, EndpointAddress remoteAddress, Uri via)
            : base(factory, remoteAddress, via)
        {
            Trace.WriteLine("IRequestChannel");
            // The factory must be a WorkflowChannelFactory<IRequestChannel>, because the
            // repository connection string is read from its binding element.
            connectionString = (factory as WorkflowChannelFactory<IRequestChannel>).RouterTransportBindingElement.RepositoryConnectionString;
        }

        internal WorkflowRequestChannel(ChannelManagerBase factory, EndpointAddress remoteAddress)
            : base(factory, remoteAddress, null)
        {
            Trace.WriteLine("IRequestChannel");
            connectionString = (factory as WorkflowChannelFactory<IRequestChannel>).RouterTransportBindingElement.RepositoryConnectionString;
        }

        public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state)
        {
            return BeginRequest(message, DefaultSendTimeout, callback, state);
        }

        public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            Trace.WriteLine("BeginRequest Start ...");

            ThrowIfDisposedOrNotOpen();
            // ApplyTo writes the To header, which WfHelper.GetQuery reads for the workflow name
            // when no incoming operation context gives one.
            RemoteAddress.ApplyTo(message);

            WorkflowApplication wfa = WfHelper.CreateWorkflowApplication(message, connectionString);
            
            Trace.WriteLine("BeginRequest Finish");

            // The caller's state object is passed to BeginRun and later searched by
            // WfHelper.EndRun for a nonpublic "Rpc" field. A state object without that field makes
            // EndRequest fail.
            return wfa.BeginRun(timeout, callback, state);
        }

        public Message EndRequest(IAsyncResult result)
        {
            Trace.WriteLine("EndRequest");

            // Blocks with no timeout until the workflow reaches a completed state.
            return WfHelper.EndRun(result);
        }

        public Message Request(Message message)
        {
            return Request(message, DefaultSendTimeout);
        }

        public virtual Message Request(Message message, TimeSpan timeout)
        {
            Trace.WriteLine("Request");

            ThrowIfDisposedOrNotOpen();
            RemoteAddress.ApplyTo(message);

            return WfHelper.WorkflowInvoker(message, connectionString, timeout);
        }
    }
}
