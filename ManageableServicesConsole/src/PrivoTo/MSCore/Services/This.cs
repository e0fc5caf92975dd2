/*
 * Reads named variables from a database table and turns their stored text into values, scoped per
 * thread by an application name and an environment number. Each lookup opens a DataContext on
 * ConnectionString, selects the best-matching row for the current thread's scope, and hands the
 * row's defaultValue to VariablesHelper, either as a Visual Basic expression of the row's
 * variableType or, in Exec, as workflow XAML to run. The three thread-static fields must be set on
 * the calling thread before a call; an unset application scope counts as "*" and an unset
 * environment as 0, which match only wildcard rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Reflection;
using WelvaLix.EnterpriseVariables;

namespace PrivoTo.MSCore.Services
{
    public class This
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy, starting at null on a new thread; null is
        /// read as the wildcard scope "*".
        /// </summary>
        [ThreadStatic]
        public static string ApplicationScope;
        /// <summary>
        /// Per-thread like the field above, starting at 0 on a new thread; 0 is the wildcard
        /// environment in the queries, so an unset value matches only rows stored with
        /// EnvironmentScope 0.
        /// </summary>
        [ThreadStatic]
        public static int EnvironmentScope;

        /// <summary>
        /// Per-thread connection string for every DataContext built here; a thread that has not set
        /// it gets null.
        /// </summary>
        [ThreadStatic]
        public static string ConnectionString;

        /// <summary>
        /// Looks up and evaluates the variable like Get&lt;T&gt;, then reads the result's indexer
        /// named Item with the given index through reflection and casts that element to T.
        /// </summary>
        public static T GetItem<T>(string variableName, object index)
        {
            var applicationScope = ApplicationScope; if (applicationScope == null) applicationScope = "*";

            var environmentScope = EnvironmentScope;
            // The values reach ExecuteQuery as {0} to {2} placeholders, which become SQL
            // parameters. With scope ("Billing", 2), rows rank (Billing,2), then (Billing,0), then
            // (*,2), then (*,0), so an application match outweighs an environment match.
            using (var repositoryContext = new DataContext(ConnectionString))
            {
                // Rows for the exact scope and the wildcard scope can both match; the rows of the
                // exact scope come first.
                var variable = repositoryContext.ExecuteQuery<Variables>(
                     "select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1}) and (EnvironmentScope = 0 or EnvironmentScope = {2})" +
                     " order by case when ApplicationScope = '*' then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, applicationScope, environmentScope).FirstOrDefault();

                // No row in any matching scope is an error rather than a default; the message
                // shows the scope as [application, environment] followed by the name.
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", applicationScope, environmentScope, variableName));

                dynamic value = VariablesHelper.Evaluation(variable.defaultValue, variable.variableType);
                // GetProperty throws if the type has more than one property named Item and returns
                // null if it has none, so the value must expose a single indexer whose parameter
                // accepts index.
                return (T)value.GetType().GetProperty("Item").GetValue(value, new object[] { index });
            }
        }

        /// <summary>
        /// The result is cast through dynamic, so the conversion uses its runtime type: a boxed
        /// Int32 can be returned as long, where a plain cast from object would throw.
        /// </summary>
        public static T Get<T>(string variableName)
        {
            var applicationScope = ApplicationScope; if (applicationScope == null) applicationScope = "*";
            var environmentScope = EnvironmentScope;
            using (var repositoryContext = new DataContext(ConnectionString))
            {
                var variable = repositoryContext.ExecuteQuery<Variables>(
                     "select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1}) and (EnvironmentScope = 0 or EnvironmentScope = {2})" +
                     " order by case when ApplicationScope = '*' then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, applicationScope, environmentScope).FirstOrDefault();

                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", applicationScope, environmentScope, variableName));

                return (T)(dynamic)VariablesHelper.Evaluation(variable.defaultValue, variable.variableType);
            }
        }

        public static object Get(string variableName)
        {
            var applicationScope = ApplicationScope; if (applicationScope == null) applicationScope = "*";
            var environmentScope = EnvironmentScope;
            using (var repositoryContext = new DataContext(ConnectionString))
            {
                var variable = repositoryContext.ExecuteQuery<Variables>(
                     "select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1}) and (EnvironmentScope = 0 or EnvironmentScope = {2})" +
                     " order by case when ApplicationScope = '*' then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, applicationScope, environmentScope).FirstOrDefault();
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", applicationScope, environmentScope, variableName));

                return VariablesHelper.Evaluation(variable.defaultValue, variable.variableType);
            }
        }

        /// <summary>
        /// Like Get&lt;T&gt;, but inputs are passed to the expression's evaluation as workflow
        /// arguments.
        /// </summary>
        public static T Get<T>(string variableName, IDictionary<string, object> inputs)
        {
            var applicationScope = ApplicationScope;
            if (applicationScope == null) applicationScope = "*";

            var environmentScope = EnvironmentScope;
            using (var repositoryContext = new DataContext(ConnectionString))
            {
                var variable = repositoryContext.ExecuteQuery<Variables>(
                    "select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1}) and (EnvironmentScope = 0 or EnvironmentScope = {2})" +
                    " order by case when ApplicationScope = '*' then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, applicationScope, environmentScope).FirstOrDefault();
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", applicationScope, environmentScope, variableName));

                return (T)(dynamic)VariablesHelper.Evaluation(variable.defaultValue, variable.variableType, inputs);
            }
        }

        /// <summary>
        /// Runs the lookup on a context the caller owns, so ConnectionString is not read here and
        /// the context is neither created nor disposed.
        /// </summary>
        public static object Get(DataContext repository, string variableName)
        {
            var applicationScope = ApplicationScope; if (applicationScope == null) applicationScope = "*";
            var environmentScope = EnvironmentScope;

            var variable = repository.ExecuteQuery<Variables>(
                "select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1}) and (EnvironmentScope = 0 or EnvironmentScope = {2})" +
                " order by case when ApplicationScope = '*' then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, applicationScope, environmentScope).FirstOrDefault();

            if (variable == null)
                throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", applicationScope, environmentScope, variableName));
            return VariablesHelper.Evaluation(variable.defaultValue, variable.variableType);
        }

        /// <summary>
        /// Each read builds a new DataContext that is not disposed here; the returned table belongs
        /// to that context, so two reads never share tracked objects.
        /// </summary>
        public static Table<Variables> Variables
        {
            get
            {
                var repository = new DataContext(ConnectionString);
                return repository.GetTable<Variables>();
            }
        }

        public static Table<Target> Targets
        {
            get
            {
                var repository = new DataContext(ConnectionString);
                return repository.GetTable<Target>();
            }
        }

        /// <summary>
        /// Treats defaultValue as workflow XAML rather than an expression: variableType plays no
        /// part, inputs become the workflow's arguments, and the result maps output argument names
        /// to values.
        /// </summary>
        public static IDictionary<string, object> Exec(string variableName, IDictionary<string, object> inputs)
        {
            var applicationScope = ApplicationScope;
            if (applicationScope == null) applicationScope = "*";

            var environmentScope = EnvironmentScope;
            using (var repositoryContext = new DataContext(ConnectionString))
            {
                var variable = repositoryContext.ExecuteQuery<Variables>(
                     "select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1}) and (EnvironmentScope = 0 or EnvironmentScope = {2})" +
                     " order by case when ApplicationScope = '*' then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, applicationScope, environmentScope).FirstOrDefault();
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", applicationScope, environmentScope, variableName));

                return VariablesHelper.Execute(variable.defaultValue, inputs);
            }
        }
    }
}
