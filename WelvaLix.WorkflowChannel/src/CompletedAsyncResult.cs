/*
 * Reports work that is already done as an IAsyncResult. The constructor runs the callback at once
 * on the calling thread, so the callback sees this result before the Begin method returns it, and
 * every status property reports completion.
 */
using System;
using System.Threading;

namespace WelvaLix.WorkflowChannel
{
    /// <summary>
    /// The result of an operation that finished before its Begin method returned; the callback
    /// runs at once.
    /// </summary>
    public class CompletedAsyncResult : IAsyncResult
    {
        private ManualResetEvent waitHandle;

        public CompletedAsyncResult(AsyncCallback callback, object state)
        {
            AsyncState = state;
            if (callback != null)
                callback(this);
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            // Created only when first asked for, and created signaled, so waiting on it returns at
            // once.
            get { return waitHandle ?? (waitHandle = new ManualResetEvent(true)); }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        public static void End(IAsyncResult result)
        {
            // End only checks the type, because there is no result or stored exception to hand
            // back.
            if (!(result is CompletedAsyncResult))
                throw new ArgumentException("Invalid async result.", "result");
        }
    }
}
