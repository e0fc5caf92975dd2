/*
 * A one-way WCF output channel whose sends start workflows. Each Send stamps the remote address
 * onto the message, has WfHelper build a WorkflowApplication from the message and the repository
 * connection string, and runs it. The connection string comes from the factory's binding element.
 * BeginSend sends synchronously and returns a completed result.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WelvaLix.WorkflowChannel
{
    /// <summary>
    /// One-way channel: Send starts the workflow named by the address and does not wait for it
    /// to end.
    /// </summary>
    public class WorkflowOutputChannel : WorkflowOutputChannelBase, IOutputChannel
    {
        private string connectionString = null;

        internal WorkflowOutputChannel(ChannelManagerBase factory, EndpointAddress remoteAddress, Uri via)
            : base(factory, remoteAddress, via)
        {
            Trace.WriteLine("IOutputChannel");
            // The factory must be a WorkflowChannelFactory<IOutputChannel>. With any other factory
            // the as-cast gives null and reading its binding element throws.
            connectionString = (factory as WorkflowChannelFactory<IOutputChannel>).RouterTransportBindingElement.RepositoryConnectionString;
        }

        public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state)
        {
            return BeginSend(message, DefaultSendTimeout, callback, state);
        }

        public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            // The send happens synchronously before BeginSend returns, so the callback runs inside
            // BeginSend and any exception from Send reaches the BeginSend caller, not EndSend.
            Send(message, timeout);
            return new CompletedAsyncResult(callback, state);
        }

        public void EndSend(IAsyncResult result)
        {
            CompletedAsyncResult.End(result);
        }

        public void Send(Message message)
        {
            Send(message, DefaultSendTimeout);
        }

        public void Send(Message message, TimeSpan timeout)
        {
            Trace.WriteLine("Send");

            // Throws unless the channel is open. The address is then applied to the message's
            // headers before WfHelper reads the message.
            ThrowIfDisposedOrNotOpen();
            RemoteAddress.ApplyTo(message);

            WorkflowApplication wfa = WfHelper.CreateWorkflowApplication(message, connectionString);
            // The send timeout is passed to Run.
            wfa.Run(timeout);
        }
    }
}
