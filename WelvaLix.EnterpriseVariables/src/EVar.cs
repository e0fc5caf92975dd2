/*
 * Reads, writes and runs named enterprise variables through the static `This` class, with each
 * call wrapped the same way. First `VariablesHelper.SetScope` runs, and its returned hosting mode
 * is kept for tracing. Then a `TransactionScope` is opened, the `This` operation runs, a trace
 * line is written with the password masked, and the scope is completed. If the operation throws,
 * the trace line and `Complete` are skipped, so disposing the scope rolls the transaction back.
 * `Get<T>` is an instance-style handle for one variable, and the static methods do the same work
 * in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Transactions;
using System.Xml.Serialization;

namespace WelvaLix.EnterpriseVariables
{
    /// <summary>
    /// EVar - Enterprise Variables (Facade class)
    /// </summary>
    public class EVar
    {
        /// <summary>
        /// Holds a variable name and optional inputs; every property read hits the store again, so
        /// nothing is cached between reads.
        /// </summary>
        public class Get<T>
        {
            /// <summary>
            /// Forwards to the static `This.ConnectionString`, so setting it on one `Get&lt;T&gt;`
            /// changes it for every caller in the process.
            /// </summary>
            public String ConnectionString
            {
                get { return This.ConnectionString; }
                set { This.ConnectionString = value; }

            }

            private String name;
            public String Name
            {
                get { return name; }
                set { name = value; }
            }

            private Dictionary<String, Object> inputs;
            public Dictionary<String, Object> Inputs
            {
                // The getter is private, so callers can only supply inputs; it is the null check
                // on this value that picks between `Get` and `Exec`.
                private get { return inputs; }

                set
                {
                    inputs = value;
                }
            }

            public T Value
            {
                get 
                {
                    string hostingMode = VariablesHelper.SetScope();

                    using (TransactionScope tx = new TransactionScope())
                    {
                        // With no inputs the variable is read with `This.Get`; otherwise it is run
                        // with `This.Exec`, and the result is cast straight to `T`, so `T` must
                        // match what that branch returns or an `InvalidCastException` is thrown.
                        T retVal = (T)(Inputs == null? This.Get(Name): This.Exec(Name, Inputs));

                        Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, Name));
                        tx.Complete();

                        return retVal;
                    }
                }

                // The private setter makes the property read-only from outside.
                private set { throw new NotSupportedException(); }
            }

            /// <summary>
            /// Fetches the whole value the same way as `Value`, then reads one element through
            /// reflection instead of casting the whole result.
            /// </summary>
            public T Item(Object index)
            {
                string hostingMode = VariablesHelper.SetScope();

                using (TransactionScope tx = new TransactionScope())
                {
                    dynamic retVal = Inputs == null ? This.Get(Name) : This.Exec(Name, Inputs);

                    Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, Name));
                    tx.Complete();

                    // Looks up the indexer property by its runtime name `Item` and calls it with
                    // `index` (for example a dictionary key or a list position); if the result
                    // type has no such indexer, `GetProperty` returns null and the call fails.
                    return (T)retVal.GetType().GetProperty("Item").GetValue(retVal, new object[] { index });
                }
            }

            public String ExpressionText
            {
                get
                {
                    string hostingMode = VariablesHelper.SetScope();

                    using (TransactionScope tx = new TransactionScope())
                    {
                        // Returns the stored expression text of the variable rather than its
                        // evaluated value.
                        string retVal = This.GetText(Name);

                        Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, Name));
                        tx.Complete();

                        return retVal;
                    }
                }

                private set { throw new NotSupportedException(); }
            }

            public Variable Variable
            {
                get
                {
                    string hostingMode = VariablesHelper.SetScope();

                    using (TransactionScope tx = new TransactionScope())
                    {
                        var retVal = This.GetVariable(Name);

                        Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, Name));
                        tx.Complete();

                        return retVal;
                    }
                }

                private set { throw new NotSupportedException(); }
            }
        }

        /// <summary>
        /// Stores `expressionText` under `variableName`, with `T` passed on to `This.Put` as the
        /// value type.
        /// </summary>
        public static void SetValue<T>(String variableName, String expressionText)
        {
            string hostingMode = VariablesHelper.SetScope();

            using (TransactionScope tx = new TransactionScope())
            {
                This.Put<T>(variableName, expressionText);

                Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, variableName));
                tx.Complete();
            }
        }

        public static String GetValue(String variableName)
        {
            string hostingMode = VariablesHelper.SetScope();

            using (TransactionScope tx = new TransactionScope())
            {
                dynamic retVal = This.Get(variableName);

                Trace.WriteLine(string.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, variableName));
                tx.Complete();

                // `Convert.ChangeType` needs the value to be `IConvertible` to turn it into a
                // string; a null value comes back as null.
                return Convert.ChangeType(retVal, typeof(string));
            }
        }

        public static T GetValue<T>(String variableName)
        {
            string hostingMode = VariablesHelper.SetScope();

            using (TransactionScope tx = new TransactionScope())
            {
                T retVal = This.Get<T>(variableName);

                Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, variableName));
                tx.Complete();

                return retVal;
            }
        }


        public static T GetItem<T>(String variableName, Object index)
        {
            string hostingMode = VariablesHelper.SetScope();

            using (TransactionScope tx = new TransactionScope())
            {
                // Casting `index` to dynamic makes the `This.GetItem` overload be chosen at run
                // time from the index's actual type, not from `Object`.
                T retVal = This.GetItem<T>(variableName, (dynamic)index);

                Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, variableName));
                tx.Complete();

                return retVal;
            }
        }

        public static IDictionary<String, Object> Exec(String variableName, IDictionary<String, Object> inputs)
        {
            string hostingMode = VariablesHelper.SetScope();

            using (TransactionScope tx = new TransactionScope())
            {
                IDictionary<String, Object> retVal = This.Exec(variableName, inputs);

                Trace.WriteLine(String.Format("{0}, connectionString = '{1}', applicationScope = {2}, variableName = {3}", hostingMode, HidePassword(This.ConnectionString), This.ApplicationScope, variableName));
                tx.Complete();

                return retVal;
            }
        }

        /// <summary>
        /// Passes null inputs, which run the variable with no arguments.
        /// </summary>
        public static IDictionary<String, Object> Exec(String variableName)
        {
            return Exec(variableName, null);
        }

        /// <summary>
        /// Positional inputs are named `inp0`, `inp1`, `inp2` in order; the three overloads differ
        /// only in how many of these keys they add.
        /// </summary>
        public static IDictionary<String, Object> Exec(String variableName, Object input0)
        {
            Dictionary<String, Object> inputs = new Dictionary<String, Object>();
            inputs.Add("inp0", input0);
            return Exec(variableName, inputs);
        }

        public static IDictionary<String, Object> Exec(String variableName, Object input0, Object input1)
        {
            Dictionary<String, Object> inputs = new Dictionary<String, Object>();
            inputs.Add("inp0", input0);
            inputs.Add("inp1", input1);
            return Exec(variableName, inputs);
        }

        public static IDictionary<String, Object> Exec(String variableName, Object input0, Object input1, Object input2)
        {
            Dictionary<String, Object> inputs = new Dictionary<String, Object>();
            inputs.Add("inp0", input0);
            inputs.Add("inp1", input1);
            inputs.Add("inp2", input2);
            return Exec(variableName, inputs);
        }

        /// <summary>
        /// Each read builds a new empty dictionary, so callers must keep the returned instance and
        /// fill it. Adding to `EVar.Inputs` directly and reading it again yields an empty
        /// dictionary.
        /// </summary>
        public static Dictionary<String, Object> Inputs
        {
            get { return new Dictionary<String, Object>(); }
        }

        /// <summary>
        /// Masks credentials before the connection string is written to the trace; null or empty
        /// input is returned unchanged.
        /// </summary>
        private static String HidePassword(String connectionString)
        {
            if (String.IsNullOrEmpty(connectionString))
                return connectionString;

            try
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = connectionString;
                // `DbConnectionStringBuilder` matches keys without regard to case, so both
                // spellings are caught whatever their casing. For example, "Server=s;Pwd=x" is
                // returned with the `Pwd` value replaced by "*****".
                foreach (String key in new[] { "Password", "Pwd" })
                {
                    if (builder.ContainsKey(key))
                        builder[key] = "*****";
                }
                return builder.ConnectionString;
            }
            catch (ArgumentException)
            {
                // If the string cannot be parsed as key/value pairs, the whole string is replaced
                // so that no part of it reaches the trace.
                return "*****";
            }
        }
    }
}
