/*
 * Runs Windows Workflow Foundation activities on demand and prepares the static scope settings
 * held by This. Execute loads a whole workflow from XAML text and runs it. Evaluation wraps a
 * single Visual Basic expression in a VisualBasicValue activity of a type named by a string, and
 * returns its result. GetFullType and GetType turn type names, including simple generic ones, into
 * Type objects for Evaluation. SetScope chooses the connection string, application scope,
 * environment scope and design-time flag depending on whether ASP.NET hosts the process, and
 * EnvironmentScopeId reads the scope from a repository database and caches it through Storage.
 */
namespace WelvaLix.EnterpriseVariables
{
    using System;
    using System.Activities;
    using System.Activities.Expressions;
    using System.Activities.XamlIntegration;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Microsoft.VisualBasic.Activities;
    #region Samples to work with
    /// <summary>
    /// Advanced Activity APIs: WorkflowInvoker.Invoke or WorkflowInvoker.Invoke(inputs)
    /// </summary>
    public class VariablesHelper
    {
        /// <summary>
        /// Returns the workflow's output arguments keyed by name; a null inputs dictionary runs the
        /// workflow without arguments, and either call gives up after 60 seconds with a
        /// TimeoutException.
        /// </summary>
        public static IDictionary<string, object> Execute(string xamlText, IDictionary<string, object> inputs)
        {
            // The XAML is read as UTF-8, the encoding an XML document without a declaration has.
            using (var xamlMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xamlText)))
            {
                var activity = ActivityXamlServices.Load(xamlMemoryStream);
                return inputs == null ?
                    WorkflowInvoker.Invoke(activity, TimeSpan.FromSeconds(60)) :
                    WorkflowInvoker.Invoke(activity, inputs, TimeSpan.FromSeconds(60));
            }
        }
        public static object Evaluation(string expressionText, string variableType)
        {
            return Evaluation(expressionText, variableType, null);
        }

        /// <summary>
        /// A type name without a dot, such as "Guid", gets "System." prepended; a name with a dot
        /// after its first character, such as "System.Guid", is used unchanged.
        /// </summary>
        public static object Evaluation(string expressionText, string variableType, IDictionary<string, object> inputs)
        {
            // Parse variableType = yourVariableType, yourVariableType = System.Guid | Guid
            var yourVariableType = (variableType.IndexOf(".") > 0 ? variableType : "System." + variableType);
            var t = GetFullType(yourVariableType);

            // Runtime magic:  return (t)activity.Result
            Type expressionType = typeof(VisualBasicValue<>).MakeGenericType(new Type[] { t });
            var activity = (Activity)Activator.CreateInstance(expressionType, expressionText);

            // These imports decide which namespaces the expression text can name without
            // qualification; the first one exposes the namespace of This from this assembly.
            var settings = new VisualBasicSettings();
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = System.Reflection.Assembly.GetExecutingAssembly().FullName, Import = typeof(This).Namespace });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Activities", Import = "System.Activities" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Activities", Import = "System.Activities.Expressions" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Activities", Import = "System.Activities.Statements" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Activities", Import = "Microsoft.VisualBasic" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Data.Linq", Import = "System.Data.Linq" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "mscorlib", Import = "System.Collections.Generic" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "mscorlib", Import = "System" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Core", Import = "System.Linq" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Xml", Import = "System.Xml" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Xml.Linq", Import = "System.Xml.Linq" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "System.Core", Import = "System.Core" });
            settings.ImportReferences.Add(new VisualBasicImportReference { Assembly = "ESB.Contracts", Import = "ESB" });
            VisualBasic.SetSettings(activity, settings);

            // Unlike Execute, no timeout is passed here, and the value is read from the activity's
            // "Result" output argument.
            return inputs == null ?
                WorkflowInvoker.Invoke(activity)["Result"] :
                WorkflowInvoker.Invoke(activity, inputs)["Result"];
        }
        /// <summary>
        /// Handles plain names and one level of generic arguments:
        /// "System.Collections.Generic.Dictionary&lt;System.String, System.Int32&gt;" splits at the
        /// first '&lt;' into the definition name and "System.String, System.Int32", which holds two
        /// arguments, so "System.Collections.Generic.Dictionary`2" is looked up and closed over
        /// String and Int32.
        /// </summary>
        public static Type GetFullType(string typeName)
        {
            Type fullType = null;
            var genericParameters = new List<Type>();

            // TrimEnd removes every trailing '>', and Split with a count of 2 cuts only at the
            // first '<'.
            var tn = typeName.TrimEnd('>').Split(new char[] { '<' }, 2);
            if (tn.Length == 1)
                fullType = GetType(typeName, true);
            else if (tn.Length == 2)
            {
                var genericParameterList = tn[1].Trim().Split(',');
                var partialType = GetType(tn[0].Trim() + "`" + genericParameterList.Length.ToString(), true);
                // If the looked-up definition is not generic, fullType stays null and null is
                // returned.
                if (partialType.IsGenericType)
                {
                    foreach (var gpName in genericParameterList)
                        genericParameters.Add(GetType(gpName.Trim(), true));
                    fullType = partialType.MakeGenericType(genericParameters.ToArray());
                }
            }
            return fullType;
        }
     
        /// <summary>
        /// Tries Type.GetType first with case ignored, then scans every assembly loaded in the
        /// current AppDomain for a type whose FullName matches exactly, including case; a plain
        /// Exception is thrown only when throwOnError is true and both searches fail.
        /// </summary>
        public static Type GetType(string typeName, bool throwOnError)
        {

            Type type = Type.GetType(typeName, false, ignoreCase: true);
            if (type == null)
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // GetTypes throws ReflectionTypeLoadException for an assembly whose
                    // dependencies cannot all be loaded; the types that did load are searched.
                    try
                    {
                        type = a.GetTypes().FirstOrDefault(t => t.FullName == typeName);
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        type = e.Types.FirstOrDefault(t => t != null && t.FullName == typeName);
                    }
                    if (type != null)
                    {
                        break;
                    }
                }
                if (type == null && throwOnError)
                    throw new Exception(string.Format("Missing assembly reference for type = '{0}'", typeName));
            }
            return type;
        }
        /// <summary>
        /// Sets the static scope properties of This and returns a message naming the hosting mode;
        /// a connection string already present is kept, so the configuration is read only while it
        /// is empty.
        /// </summary>
        public static string SetScope()
        {
            // When ASP.NET hosts the process, the connection string has no default, so a missing
            // "VariablesDbConnection" entry throws ConfigurationErrorsException.
            if (System.Web.Hosting.HostingEnvironment.IsHosted)
            {
                // we're running in a web application

                if (string.IsNullOrEmpty(This.ConnectionString))
                    This.ConnectionString = EConfig.GetConnectionString("VariablesDbConnection");

                This.ApplicationScope = ApplicationInfoSection.RuntimeFullName;
                
                This.EnvironmentScope = EnvironmentScopeId(This.ConnectionString, This.ApplicationScope);
                This.IsDesignTime = false;
                return "Running IIS/WAS hosted environment";
            }
            else
            {
                // Outside hosting, the given local connection string is used when the
                // configuration supplies none.
                if (string.IsNullOrEmpty(This.ConnectionString))
                    This.ConnectionString = EConfig.GetConnectionString("VariablesDbConnection", @"Data Source=.;Initial Catalog=LocalRepository2;Integrated Security=True");

                This.ApplicationScope = "*";
                This.EnvironmentScope = 1; // 1 - Design
                // A missing IsDesignTime setting converts to false; any value other than "true" or
                // "false", ignoring case, makes Convert.ToBoolean throw FormatException.
                This.IsDesignTime = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsDesignTime"]);

                return "Running self-hosted test environment";
            }
        }

        /// <summary>
        /// Returns the scope number for this machine and application, taken from the Storage cache
        /// when present and otherwise from the Targets table, then stored as a string for later
        /// calls.
        /// </summary>
        private static int EnvironmentScopeId(string connectionString, string applicationRuntimeFullName)
        {
            var res = String.Empty;

            if (Storage.Get(Environment.MachineName, applicationRuntimeFullName, "EnvironmentScopeId", out res))
            {
                System.Diagnostics.Trace.WriteLine(String.Format("[{0}, {1}] CACHE: EnvironmentScope '{2}' has a real value = {3}", Environment.MachineName, applicationRuntimeFullName, "EnvironmentScopeId", res));
            }
            else
            {
                using (var dataContext = new RepositoryDataContext(connectionString))
                {
                    // Machine names compare ignoring case, while the application full name must
                    // match exactly.
                    var target = dataContext.Targets.FirstOrDefault(t => String.Compare(t.name, Environment.MachineName, true) == 0 && t.deployedApplicationFullName.Equals(applicationRuntimeFullName));

                    if (target == null)
                        throw new Exception(String.Format("Target [{0}, {1}] doesn't exist in the repository. Please, register this machine and application into repository.", Environment.MachineName, applicationRuntimeFullName));

                    res = Convert.ToString(target.scope);
                }
                System.Diagnostics.Trace.WriteLine(String.Format("[{0}]EnvironmentScope for application {1} has a value = {2}", Environment.MachineName, applicationRuntimeFullName, res));
                Storage.CreateOrPut(Environment.MachineName, applicationRuntimeFullName, "EnvironmentScopeId", res);
            }
            // The cached or queried text is parsed only here, so a non-numeric stored scope throws
            // FormatException.
            return Convert.ToInt32(res);
        }
    }

    #endregion

}
