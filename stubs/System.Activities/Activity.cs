// Stand-in for WF4's System.Activities: the activities that the project's workflows use, run by
// this assembly's own interpreter (see README.md).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities.Statements")]

namespace System.Activities
{
    public abstract class Activity
    {
        protected Activity()
        {
        }

        public string DisplayName { get; set; }

        /// <summary>
        /// The arguments of a root activity: name, direction and type.
        /// </summary>
        internal virtual IEnumerable<ArgumentInfo> Arguments
        {
            get { return Enumerable.Empty<ArgumentInfo>(); }
        }

        /// <summary>
        /// Runs the activity in the scope of the arguments and variables it sees.
        /// </summary>
        internal virtual void Execute(ExecutionScope scope)
        {
        }
    }

    public enum ActivityInstanceState
    {
        Executing = 0,
        Closed = 1,
        Canceled = 2,
        Faulted = 3
    }

    public enum UnhandledExceptionAction
    {
        Abort = 0,
        Cancel = 1,
        Terminate = 2
    }

    public enum ArgumentDirection
    {
        In = 0,
        Out = 1,
        InOut = 2
    }

    /// <summary>
    /// What XAML builds for an &lt;Activity x:Class&gt; document read through
    /// ActivityXamlServices.CreateBuilderReader: its name and its body.
    /// </summary>
    [ContentProperty("Implementation")]
    public sealed class ActivityBuilder
    {
        public string Name { get; set; }

        public Activity Implementation { get; set; }
    }

    internal class ArgumentInfo
    {
        public string Name;
        public ArgumentDirection Direction;
        public Type Type;
    }

    /// <summary>
    /// The names that an activity sees, each with its type and value; a Sequence opens a scope
    /// for its variables.
    /// </summary>
    internal class ExecutionScope
    {
        private readonly ExecutionScope parent;
        private readonly Dictionary<string, KeyValuePair<Type, object>> names = new Dictionary<string, KeyValuePair<Type, object>>();

        public ExecutionScope(ExecutionScope parent, IEnumerable<string> imports)
        {
            this.parent = parent;
            this.Imports = imports ?? parent.Imports;
            this.Deadline = parent == null ? DateTime.MaxValue : parent.Deadline;
        }

        /// <summary>
        /// When the workflow's time is up; checked between the activities of a sequence.
        /// </summary>
        public DateTime Deadline { get; set; }

        public IEnumerable<string> Imports { get; private set; }

        public void Declare(string name, Type type, object value)
        {
            this.names[name] = new KeyValuePair<Type, object>(type, value);
        }

        public bool Contains(string name)
        {
            return this.names.ContainsKey(name) || (this.parent != null && this.parent.Contains(name));
        }

        public Type TypeOf(string name)
        {
            return this.names.ContainsKey(name) ? this.names[name].Key : this.parent.TypeOf(name);
        }

        public object this[string name]
        {
            get { return this.names.ContainsKey(name) ? this.names[name].Value : this.parent[name]; }
            set
            {
                if (this.names.ContainsKey(name))
                    this.names[name] = new KeyValuePair<Type, object>(this.names[name].Key, value);
                else if (this.parent != null && this.parent.Contains(name))
                    this.parent[name] = value;
                else
                    throw new InvalidOperationException(string.Format("'{0}' is not declared. It may be inaccessible due to its protection level.", name));
            }
        }

        /// <summary>
        /// Every visible name with its type, the innermost declaration winning.
        /// </summary>
        public IDictionary<string, Type> Types
        {
            get
            {
                var types = this.parent == null ? new Dictionary<string, Type>() : (Dictionary<string, Type>)this.parent.Types;
                foreach (var n in this.names)
                    types[n.Key] = n.Value.Key;
                return types;
            }
        }

        public IDictionary<string, object> Values
        {
            get
            {
                var values = this.parent == null ? new Dictionary<string, object>() : (Dictionary<string, object>)this.parent.Values;
                foreach (var n in this.names)
                    values[n.Key] = n.Value.Value;
                return values;
            }
        }
    }

    /// <summary>
    /// A workflow read from an &lt;Activity x:Class&gt; document: its x:Members arguments and its
    /// body.
    /// </summary>
    internal class WorkflowDefinition : Activity
    {
        public readonly List<ArgumentInfo> Members = new List<ArgumentInfo>();
        public Activity Body;
        public List<string> Imports = new List<string>();

        internal override IEnumerable<ArgumentInfo> Arguments
        {
            get { return this.Members; }
        }

        internal override void Execute(ExecutionScope scope)
        {
            if (this.Body != null)
                this.Body.Execute(scope);
        }
    }
}

namespace System.Activities.Statements
{
    [ContentProperty("Activities")]
    public sealed class Sequence : Activity
    {
        private readonly Collection<Activity> activities = new Collection<Activity>();
        internal readonly List<KeyValuePair<ArgumentInfo, ActivityValue>> Variables = new List<KeyValuePair<ArgumentInfo, ActivityValue>>();

        public Collection<Activity> Activities
        {
            get { return this.activities; }
        }

        internal override void Execute(ExecutionScope scope)
        {
            var inner = new ExecutionScope(scope, null);
            foreach (var variable in this.Variables)
                inner.Declare(variable.Key.Name, variable.Key.Type, variable.Value == null ? ActivityValue.Default(variable.Key.Type) : variable.Value.Evaluate(inner));
            foreach (var activity in this.activities)
            {
                if (DateTime.UtcNow > inner.Deadline)
                    throw new TimeoutException("The workflow did not complete within the allotted timeout.");
                activity.Execute(inner);
            }
        }
    }

    /// <summary>
    /// Sets an argument or variable, named by To, to the value of Value.
    /// </summary>
    internal sealed class Assign : Activity
    {
        public string To;
        public string Value;
        public Type Type;

        internal override void Execute(ExecutionScope scope)
        {
            scope[this.To] = ActivityValue.Parse(this.Value, this.Type ?? scope.TypeOf(this.To)).Evaluate(scope);
        }
    }

    internal sealed class WriteLine : Activity
    {
        public ActivityValue Text;

        internal override void Execute(ExecutionScope scope)
        {
            Console.WriteLine(this.Text == null ? string.Empty : (string)this.Text.Evaluate(scope));
        }
    }

    internal sealed class Throw : Activity
    {
        public ActivityValue Exception;

        internal override void Execute(ExecutionScope scope)
        {
            throw (Exception)this.Exception.Evaluate(scope);
        }
    }
}
