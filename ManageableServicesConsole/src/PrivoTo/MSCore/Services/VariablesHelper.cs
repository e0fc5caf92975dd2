/*
 * Turns stored text into values by running it through Windows Workflow Foundation. Evaluation
 * resolves a type name to a Type via GetFullType and GetType, wraps the text in a VisualBasicValue
 * of that type with a fixed set of namespace imports, and runs it to read its Result; Execute
 * loads the text as XAML and runs the whole activity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Activities.XamlIntegration;
using System.Activities;
using Microsoft.VisualBasic.Activities;

namespace PrivoTo.MSCore.Services
{
	public class VariablesHelper
    {
        /// <summary>
        /// Runs the workflow with a 60-second limit, past which WorkflowInvoker throws a
        /// TimeoutException; null inputs runs it with no arguments, and the result maps each output
        /// argument name to its value.
        /// </summary>
        public static IDictionary<string, object> Execute(string xamlText, IDictionary<string, object> inputs)
        {
            // The text is encoded as UTF-8, the encoding an XML document without a declaration has.
            using (MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xamlText)))
            {
                Activity handler = ActivityXamlServices.Load(stream);
                return inputs != null ? WorkflowInvoker.Invoke(handler, inputs, TimeSpan.FromSeconds(60)) : WorkflowInvoker.Invoke(handler, TimeSpan.FromSeconds(60));
            }
        }

        public static object Evaluation(string expressionText, string variableType)
        {
            return Evaluation(expressionText, variableType, null);
        }

        public static object Evaluation(string expressionText, string variableType, IDictionary<string, object> inputs)
        {
            // A name with no dot after its first character is taken as a System type: "Int32"
            // becomes "System.Int32", while "System.String" stays as given.
            var runtimeType = variableType.IndexOf(".")>0 ? variableType : "System." + variableType;
            Type type = GetFullType(runtimeType);

            // Builds VisualBasicValue<type> at run time because the type is known only as text;
            // the constructor receives the expression source.
            Type expression = typeof(VisualBasicValue<>).MakeGenericType(new Type[] { type });
            Activity code = (Activity)Activator.CreateInstance(expression, new object[] { expressionText });
            VisualBasicSettings settings = new VisualBasicSettings();
            // These imports let expressions name types from the listed namespaces without
            // qualification, including This and the other classes of this namespace.
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = Assembly.GetExecutingAssembly().FullName, Import = typeof(This).Namespace });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "ESB.Contracts", Import = "ESB" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "System.Activities", Import = "Microsoft.VisualBasic" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "System.Data.Linq", Import = "System.Data.Linq" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "mscorlib", Import = "System.Collections.Generic" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "mscorlib", Import = "System" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "System.Core", Import = "System.Linq" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "System.Xml", Import = "System.Xml" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "System.Xml.Linq", Import = "System.Xml.Linq" });
            settings.ImportReferences.Add(new VisualBasicImportReference() { Assembly = "System.Core", Import = "System.Core" });
            VisualBasic.SetSettings(code, settings);
            // Without inputs no timeout is passed; the expression's value comes back in the output
            // argument named Result.
            return inputs != null ? WorkflowInvoker.Invoke(code, inputs)["Result"] : WorkflowInvoker.Invoke(code)["Result"];
        }

        /// <summary>
        /// Parses one level of generics:
        /// "System.Collections.Generic.Dictionary&lt;System.String,System.Int32&gt;" splits into
        /// the base name and "System.String,System.Int32", then
        /// "System.Collections.Generic.Dictionary`2" is looked up and closed over both argument
        /// types. Plain names go straight to GetType.
        /// </summary>
        public static Type GetFullType(string typeName)
        {
            Type type = null;
            List<Type> types = new List<Type>();
            string[] items = typeName.TrimEnd('>').Split(new char[] { '<' }, 2);
            string[] sub;
            if (items.Length == 1)
                type = GetType(typeName, true);
            else if (items.Length == 2)
            {
                sub = items[1].Trim().Split(',');
                Type gen = GetType(items[0].Trim() + "`" + sub.Length.ToString(), true);
                // If the looked-up type is not generic, type stays null and null is returned.
                if (gen.IsGenericType)
                {
                    foreach (var item in sub)
                    {
                        types.Add(GetType(item.Trim(), true));
                    }
                    type = gen.MakeGenericType(types.ToArray());
                }
            }
            return type;
        }

        public static Type GetType(string typeName, bool throwOnError)
        {
            // The first try ignores case and covers names Type.GetType can find itself; the
            // fallback compares FullName exactly, case included, across every loaded assembly.
            Type runtimeType = Type.GetType(typeName, false, true);
            if (runtimeType == null)
            {
                foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // GetTypes throws if an assembly's types cannot all be loaded; the types that
                    // did load are searched.
                    try
                    {
                        runtimeType = item.GetTypes().FirstOrDefault(a => a.FullName == typeName);
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        // Types holds null for each type that failed to load, so those entries are
                        // skipped.
                        runtimeType = e.Types.FirstOrDefault(a => a != null && a.FullName == typeName);
                    }
                    if (runtimeType != null)
                    {
                        break;
                    }
                }
                // With throwOnError false a miss returns null instead.
                if (runtimeType == null && throwOnError)
                    throw new Exception(string.Format("Missing assembly reference for type = '{0}'", typeName));
            }
            return runtimeType;
        }
    }
}
