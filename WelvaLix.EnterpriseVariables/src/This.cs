/*
 * Reads and writes named variables kept in a database table, resolving each name against
 * per-thread scope settings. Every thread sets ConnectionString, ApplicationScope,
 * EnvironmentScope and IsDesignTime before calling, since the lookups read them at call time. Most
 * members open their own RepositoryDataContext and find the best-matching row. They then return
 * its raw text, type name, a detached copy or a value evaluated through VariablesHelper, or they
 * store a new runtime value. IsDesignTime decides whether defaultValue or runtimeValue is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Transactions;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace WelvaLix.EnterpriseVariables
{
    /// <summary>
    /// Quick static access to the variables
    /// </summary>
    public class This
    {
        /// <summary>
        /// Being ThreadStatic, each thread starts with false here. It must set the flag itself;
        /// when true, the getters read defaultValue instead of runtimeValue.
        /// </summary>
        [ThreadStatic]
        public static bool IsDesignTime;
        [ThreadStatic]
        public static string ApplicationScope;
        [ThreadStatic]
        public static int EnvironmentScope;
        [ThreadStatic]
        public static string ConnectionString;

        /// <summary>
        /// Each read builds a new DataContext and returns a table bound to it. The context is not
        /// disposed here, and no query runs until the table is enumerated.
        /// </summary>
        public static Table<Variable> Variables
        {
            get
            {
                var repo = new DataContext(ConnectionString);
                return repo.GetTable<Variable>();
            }
        }
        #region GET

        /// <summary>
        /// Evaluates the variable, then reads the indexer property named "Item" by reflection with
        /// the given index. For example, if the value evaluates to a list and index is 2, the third
        /// element is returned. The element is cast to T.
        /// </summary>
        internal static T GetItem<T>(string variableName, object index)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                // A row matches on a case-insensitive name, the current application scope or the
                // "*" or null wildcard, and the current environment or 0. When a scoped row and a
                // wildcard row both match, the scoped row comes first.
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                // The message shows scope and name. With ApplicationScope null, EnvironmentScope 3
                // and name "Rate", it reads "Variable [*, 3]Rate doesn't exist in the repository".
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                dynamic value = VariablesHelper.Evaluation(IsDesignTime ? variable.defaultValue : variable.runtimeValue, variable.variableType);
                return (T)value.GetType().GetProperty("Item").GetValue(value, new object[] { index });
            }
        }

        /// <summary>
        /// Returns the stored expression text unevaluated, chosen by IsDesignTime.
        /// </summary>
        internal static string GetText(string variableName)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                // OrderBy sorts false before true, so rows with a specific application scope come
                // first, then rows with a specific environment. Example with scope A/2 and rows
                // (A, 0) and (*, 2): the application key is sorted first, so (A, 0) wins over (*,
                // 2).
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return IsDesignTime ? variable.defaultValue : variable.runtimeValue;
            }
        }

        /// <summary>
        /// Returns the stored type text as is, without adding the "System." prefix that Put uses.
        /// </summary>
        internal static string GetTypeName(string variableName)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return variable.variableType;
            }
        }

        /// <summary>
        /// Builds a fresh Variable from the matched row field by field. The caller gets an object
        /// that is not tracked by the repository disposed at the end of this method.
        /// </summary>
        internal static Variable GetVariable(string variableName)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return new Variable
                {
                    id = variable.id,
                    name = variable.name,
                    variableType = variable.variableType,
                    defaultValue = variable.defaultValue,
                    runtimeValue = variable.runtimeValue,
                    applicationScope = variable.applicationScope,
                    environmentScope = variable.environmentScope,
                    category = variable.category,
                    checkOut = variable.checkOut,
                    createdDT = variable.createdDT,
                    description = variable.description,
                    errorText = variable.errorText,
                    @readonly = variable.@readonly,
                    updatedDT = variable.updatedDT
                };
            }
        }

        /// <summary>
        /// Evaluates the selected text with its stored type and casts the result to T. A mismatched
        /// T fails at the cast.
        /// </summary>
        internal static T Get<T>(string variableName)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return (T)VariablesHelper.Evaluation(IsDesignTime ? variable.defaultValue : variable.runtimeValue, variable.variableType);
            }
        }

        #endregion GET

        #region PUT

        /// <summary>
        /// Stores expressionText as the new runtimeValue of the matched row, without evaluating it.
        /// defaultValue is never changed.
        /// </summary>
        internal static void Put<T>(string variableName, string expressionText)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                // Writes are refused for rows flagged readonly and for any row whose category is
                // not 0.
                if (variable.@readonly == true || variable.category != 0)
                    throw new Exception("The variable is readonly");

                // IndexOf is -1 when there is no dot and 0 for a leading dot. In both cases
                // "System." is prefixed: "Int32" becomes "System.Int32", while "MyNs.Foo" is kept.
                var variableType = variable.variableType.IndexOf(".") <= 0 ? "System." + variable.variableType : variable.variableType;
                // T must be exactly the resolved type. Asking for Put<object> on an Int32 variable
                // throws rather than converting.
                if (VariablesHelper.GetFullType(variableType) != typeof(T))
                    throw new Exception("Wrong variable type");
                variable.runtimeValue = expressionText;
                // The row was loaded through this same context, so its change tracking picks up
                // the new runtimeValue and SubmitChanges writes it.
                repository.SubmitChanges();
            }
        }

        #endregion PUT

        /// <summary>
        /// Same lookup as Get&lt;T&gt;, but the evaluated value is returned as object without a
        /// cast.
        /// </summary>
        internal static object Get(string variableName)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return VariablesHelper.Evaluation(IsDesignTime ? variable.defaultValue : variable.runtimeValue, variable.variableType);
            }
        }

        /// <summary>
        /// Passes inputs to VariablesHelper.Evaluation along with the text and type, then casts the
        /// result to T.
        /// </summary>
        internal static T Get<T>(string variableName, IDictionary<string, object> inputs)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return (T)VariablesHelper.Evaluation(IsDesignTime ? variable.defaultValue : variable.runtimeValue, variable.variableType, inputs);
            }
        }
        /// <summary>
        /// Uses the caller's context, which this method neither creates nor disposes. ExecuteQuery
        /// turns {0}, {1} and {2} into query parameters. Name equality here follows the database's
        /// collation rather than the case-insensitive compare of the other lookups. The CASE
        /// ordering mirrors their OrderBy keys.
        /// </summary>
        internal static object Get(DataContext repository, string variableName)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            var variable = repository.ExecuteQuery<Variable>(
                @"select * from variables where Name = {0} and (ApplicationScope = '*' or ApplicationScope = {1} or ApplicationScope is null) and (EnvironmentScope = {2} or EnvironmentScope = 0)" +
                @" order by case when ApplicationScope = '*' or ApplicationScope is null then 1 else 0 end, case when EnvironmentScope = 0 then 1 else 0 end", variableName, ascope, escope).FirstOrDefault();
            if (variable == null)
                throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
            // This overload always evaluates defaultValue, whatever IsDesignTime holds.
            return VariablesHelper.Evaluation(variable.defaultValue, variable.variableType);
        }

        /// <summary>
        /// Passes the selected text and inputs to VariablesHelper.Execute and returns its
        /// dictionary. The stored variableType is not used here.
        /// </summary>
        internal static IDictionary<string, object> Exec(string variableName, IDictionary<string, object> inputs)
        {
            var ascope = ApplicationScope ?? "*";
            var escope = EnvironmentScope;
            using (var repository = new RepositoryDataContext(ConnectionString))
            {
                var variable = repository.Variables.OrderBy(v => v.applicationScope == "*" || v.applicationScope == null).ThenBy(v => v.environmentScope == 0)
                    .FirstOrDefault(v => String.Compare(v.name, variableName, true) == 0
                    && (v.applicationScope == ascope || v.applicationScope == "*" || v.applicationScope == null)
                    && (v.environmentScope == escope || v.environmentScope == 0));
                if (variable == null)
                    throw new Exception(string.Format("Variable [{0}, {1}]{2} doesn't exist in the repository", ascope, escope, variableName));
                return VariablesHelper.Execute(IsDesignTime ? variable.defaultValue : variable.runtimeValue, inputs);
            }
        }


    }
}
