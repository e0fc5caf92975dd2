// Stand-in for WF4's System.Activities: the hosts that run a workflow (WorkflowInvoker,
// WorkflowApplication) and its tracking (see README.md).
using System;
using System.Activities.Hosting;
using System.Activities.Tracking;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace System.Activities
{
    public static class WorkflowInvoker
    {
        public static IDictionary<string, object> Invoke(Activity workflow)
        {
            return Invoke(workflow, null, TimeSpan.MaxValue);
        }

        public static IDictionary<string, object> Invoke(Activity workflow, TimeSpan timeout)
        {
            return Invoke(workflow, null, timeout);
        }

        public static IDictionary<string, object> Invoke(Activity workflow, IDictionary<string, object> inputs)
        {
            return Invoke(workflow, inputs, TimeSpan.MaxValue);
        }

        /// <summary>
        /// Runs the workflow on the calling thread and returns its out and in-out arguments.
        /// </summary>
        public static IDictionary<string, object> Invoke(Activity workflow, IDictionary<string, object> inputs, TimeSpan timeout)
        {
            // TimeSpan.MaxValue maps to no deadline. Any other timeout is checked only between a
            // sequence's activities, so in this stub one long activity can overrun it, whereas WF4
            // aborts the workflow and throws TimeoutException.
            return Run(workflow, inputs, timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.UtcNow + timeout);
        }

        internal static IDictionary<string, object> Run(Activity workflow, IDictionary<string, object> inputs, DateTime deadline)
        {
            var arguments = workflow.Arguments.ToList();
            var unknown = (inputs ?? new Dictionary<string, object>()).Keys.Where(k => !arguments.Any(a => a.Name == k && a.Direction != ArgumentDirection.Out)).ToList();
            if (unknown.Count > 0)
                throw new ArgumentException(string.Format("The values provided for the root activity's arguments did not satisfy the root activity's requirements:\r\n'{0}': The keys {1} of the input dictionary map to no in or in-out argument. Argument names are case sensitive.",
                    workflow.DisplayName ?? workflow.GetType().Name, string.Join(", ", unknown)), "inputs");
            var definition = workflow as WorkflowDefinition;
            var scope = new ExecutionScope(null, definition == null ? new List<string>() : definition.Imports) { Deadline = deadline };
            foreach (var argument in arguments)
                scope.Declare(argument.Name, argument.Type, inputs != null && inputs.ContainsKey(argument.Name) ? inputs[argument.Name] : ActivityValue.Default(argument.Type));
            workflow.Execute(scope);
            return arguments.Where(a => a.Direction != ArgumentDirection.In).ToDictionary(a => a.Name, a => scope[a.Name]);
        }
    }

    public class WorkflowApplicationEventArgs : EventArgs
    {
        internal WorkflowApplicationEventArgs(Guid instanceId)
        {
            this.InstanceId = instanceId;
        }

        public Guid InstanceId { get; private set; }
    }

    public class WorkflowApplicationIdleEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationIdleEventArgs(Guid instanceId)
            : base(instanceId)
        {
        }
    }

    public class WorkflowApplicationCompletedEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationCompletedEventArgs(Guid instanceId, ActivityInstanceState state, IDictionary<string, object> outputs, Exception terminationException)
            : base(instanceId)
        {
            this.CompletionState = state;
            this.Outputs = outputs;
            this.TerminationException = terminationException;
        }

        public ActivityInstanceState CompletionState { get; private set; }

        public IDictionary<string, object> Outputs { get; private set; }

        public Exception TerminationException { get; private set; }
    }

    public class WorkflowApplicationUnhandledExceptionEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationUnhandledExceptionEventArgs(Guid instanceId, Exception exception)
            : base(instanceId)
        {
            this.UnhandledException = exception;
        }

        public Exception UnhandledException { get; private set; }
    }

    public class WorkflowApplicationAbortedEventArgs : WorkflowApplicationEventArgs
    {
        internal WorkflowApplicationAbortedEventArgs(Guid instanceId, Exception reason)
            : base(instanceId)
        {
            this.Reason = reason;
        }

        public Exception Reason { get; private set; }
    }

    /// <summary>
    /// Runs one workflow instance on a worker thread and reports its end through the handlers.
    /// Idle is never raised: these workflows have no bookmarks.
    /// </summary>
    public sealed class WorkflowApplication : WorkflowInstance
    {
        private readonly Guid id = Guid.NewGuid();
        private readonly IDictionary<string, object> inputs;
        private readonly WorkflowInstanceExtensionManager extensions = new WorkflowInstanceExtensionManager();

        public WorkflowApplication(Activity workflowDefinition)
            : this(workflowDefinition, null)
        {
        }

        public WorkflowApplication(Activity workflowDefinition, IDictionary<string, object> inputs)
            : base(workflowDefinition)
        {
            this.inputs = inputs;
        }

        public override Guid Id
        {
            get { return this.id; }
        }

        public WorkflowInstanceExtensionManager Extensions
        {
            get { return this.extensions; }
        }

        public Action<WorkflowApplicationIdleEventArgs> Idle { get; set; }

        public Action<WorkflowApplicationCompletedEventArgs> Completed { get; set; }

        public Func<WorkflowApplicationUnhandledExceptionEventArgs, UnhandledExceptionAction> OnUnhandledException { get; set; }

        public Action<WorkflowApplicationAbortedEventArgs> Aborted { get; set; }

        public void Run()
        {
            this.Run(TimeSpan.MaxValue);
        }

        /// <summary>
        /// Starts the workflow and returns; the timeout bounds the start, not the run.
        /// </summary>
        public void Run(TimeSpan timeout)
        {
            // The timeout is ignored in this stub and the workflow just starts on a new
            // long-running task, unlike WF4, where Run(TimeSpan) throws TimeoutException if the
            // run cannot be started in time.
            Task.Factory.StartNew(this.Execute, TaskCreationOptions.LongRunning);
        }

        public IAsyncResult BeginRun(TimeSpan timeout, AsyncCallback callback, object state)
        {
            this.Run(timeout);
            var result = new RunAsyncResult(this, state);
            if (callback != null)
                callback(result);
            return result;
        }

        /// <summary>
        /// EndRun does nothing in this stub, unlike WF4, whose EndRun checks that the result came
        /// from BeginRun and rethrows a failure of the run operation.
        /// </summary>
        public void EndRun(IAsyncResult result)
        {
        }

        private void Execute()
        {
            this.Track("Started");
            try
            {
                var outputs = WorkflowInvoker.Run(this.WorkflowDefinition, this.inputs, DateTime.MaxValue);
                this.Track("Completed");
                if (this.Completed != null)
                    this.Completed(new WorkflowApplicationCompletedEventArgs(this.id, ActivityInstanceState.Closed, outputs, null));
            }
            catch (Exception exception)
            {
                var action = this.OnUnhandledException == null ? UnhandledExceptionAction.Terminate : this.OnUnhandledException(new WorkflowApplicationUnhandledExceptionEventArgs(this.id, exception));
                if (action == UnhandledExceptionAction.Abort)
                {
                    this.Track("Aborted");
                    if (this.Aborted != null)
                        this.Aborted(new WorkflowApplicationAbortedEventArgs(this.id, exception));
                    return;
                }
                this.Track(action == UnhandledExceptionAction.Cancel ? "Canceled" : "Terminated");
                if (this.Completed != null)
                    this.Completed(new WorkflowApplicationCompletedEventArgs(this.id, action == UnhandledExceptionAction.Cancel ? ActivityInstanceState.Canceled : ActivityInstanceState.Faulted,
                        new Dictionary<string, object>(), action == UnhandledExceptionAction.Cancel ? null : exception));
            }
        }

        private void Track(string state)
        {
            var record = new WorkflowInstanceRecord(this.id, this.WorkflowDefinition.DisplayName ?? this.WorkflowDefinition.GetType().Name, state);
            foreach (var participant in this.extensions.Items.OfType<TrackingParticipant>())
                participant.Track(record, TimeSpan.MaxValue);
        }

        /// <summary>
        /// The result of BeginRun; its base class gives the application as Instance.
        /// </summary>
        private class RunAsyncResult : WorkflowApplicationAsyncResult
        {
            public RunAsyncResult(WorkflowApplication instance, object state)
                : base(instance, state)
            {
            }
        }

        private abstract class WorkflowApplicationAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(true);

            protected WorkflowApplicationAsyncResult(WorkflowApplication instance, object state)
            {
                this.Instance = instance;
                this.AsyncState = state;
            }

            protected WorkflowApplication Instance { get; private set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return this.done; }
            }

            public bool CompletedSynchronously
            {
                get { return true; }
            }

            public bool IsCompleted
            {
                get { return true; }
            }
        }
    }
}

namespace System.Activities.Hosting
{
    public abstract class WorkflowInstance
    {
        protected WorkflowInstance(Activity workflowDefinition)
        {
            this.WorkflowDefinition = workflowDefinition;
        }

        public abstract Guid Id { get; }

        public Activity WorkflowDefinition { get; private set; }
    }

    public class WorkflowInstanceExtensionManager
    {
        internal readonly List<object> Items = new List<object>();

        /// <summary>
        /// WF4 rejects changes once the manager is tied to a started instance, but this Add keeps
        /// accepting extensions. Track reads the list at each event, so a participant added late
        /// still receives the records that follow.
        /// </summary>
        public virtual void Add(object singletonExtension)
        {
            this.Items.Add(singletonExtension);
        }
    }
}

namespace System.Activities.Tracking
{
    public abstract class TrackingRecord
    {
        protected TrackingRecord(Guid instanceId)
        {
            this.InstanceId = instanceId;
            this.EventTime = DateTime.UtcNow;
        }

        public Guid InstanceId { get; private set; }

        public DateTime EventTime { get; private set; }
    }

    public class WorkflowInstanceRecord : TrackingRecord
    {
        public WorkflowInstanceRecord(Guid instanceId, string activityDefinitionId, string state)
            : base(instanceId)
        {
            this.ActivityDefinitionId = activityDefinitionId;
            this.State = state;
        }

        public string ActivityDefinitionId { get; private set; }

        public string State { get; private set; }

        public override string ToString()
        {
            return string.Format("WorkflowInstanceRecord {{ InstanceId = {0}, EventTime = {1:O}, ActivityDefinitionId = {2}, State = {3} }}", this.InstanceId, this.EventTime, this.ActivityDefinitionId, this.State);
        }
    }

    public abstract class TrackingParticipant
    {
        protected TrackingParticipant()
        {
        }

        protected internal abstract void Track(TrackingRecord record, TimeSpan timeout);
    }
}
