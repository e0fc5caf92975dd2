// Stand-in for WF4's System.Activities: Visual Basic expressions, compiled by Roslyn's Visual
// Basic compiler (see README.md).
using System;
using System.Activities;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ConditionalWeakTable = System.Runtime.CompilerServices.ConditionalWeakTable<object, Microsoft.VisualBasic.Activities.VisualBasicSettings>;
using System.Runtime.ExceptionServices;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Microsoft.VisualBasic.Activities
{
    /// <summary>
    /// An expression whose value, run as a root activity, comes back as the "Result" output.
    /// </summary>
    public sealed class VisualBasicValue<TResult> : Activity
    {
        public VisualBasicValue()
        {
        }

        public VisualBasicValue(string expressionText)
        {
            this.ExpressionText = expressionText;
        }

        public string ExpressionText { get; set; }

        internal override IEnumerable<ArgumentInfo> Arguments
        {
            get { yield return new ArgumentInfo { Name = "Result", Direction = ArgumentDirection.Out, Type = typeof(TResult) }; }
        }

        internal override void Execute(ExecutionScope scope)
        {
            var settings = VisualBasic.GetSettings(this);
            var imports = settings == null ? scope.Imports : settings.ImportReferences.Where(r => VisualBasicCompiler.CanLoad(r.Assembly)).Select(r => r.Import);
            scope["Result"] = new System.Activities.ActivityValue(this.ExpressionText, typeof(TResult)).Evaluate(new ExecutionScope(scope, imports.ToList()));
        }
    }

    /// <summary>
    /// Unlike WF4's VisualBasicSettings, this class has no static Default settings. A value with no
    /// attached settings uses the imports of its scope instead.
    /// </summary>
    public class VisualBasicSettings
    {
        private readonly HashSet<VisualBasicImportReference> importReferences = new HashSet<VisualBasicImportReference>();

        public ISet<VisualBasicImportReference> ImportReferences
        {
            get { return this.importReferences; }
        }
    }

    public class VisualBasicImportReference
    {
        public string Assembly { get; set; }

        public string Import { get; set; }
    }

    public static class VisualBasic
    {
        private static readonly ConditionalWeakTable settings = new ConditionalWeakTable();

        public static void SetSettings(object target, VisualBasicSettings value)
        {
            settings.Remove(target);
            settings.Add(target, value);
        }

        /// <summary>
        /// This method is internal in the stub, while WF4's VisualBasic class makes GetSettings
        /// public; it returns the settings attached with SetSettings.
        /// </summary>
        internal static VisualBasicSettings GetSettings(object target)
        {
            VisualBasicSettings value;
            return settings.TryGetValue(target, out value) ? value : null;
        }
    }

    /// <summary>
    /// Compiles an expression as a function of the names it sees, once for each text, result type,
    /// set of names with their types, and imports.
    /// </summary>
    internal static class VisualBasicCompiler
    {
        private static readonly ConcurrentDictionary<string, MethodInfo> compiled = new ConcurrentDictionary<string, MethodInfo>();

        public static bool CanLoad(string assemblyName)
        {
            try
            {
                Assembly.Load(assemblyName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static object Evaluate(string text, Type resultType, IDictionary<string, Type> types, IDictionary<string, object> values, IEnumerable<string> imports)
        {
            var names = types.Where(t => t.Value.IsVisible).OrderBy(t => t.Key).ToList();
            var key = string.Join("\n", new[] { text, resultType.AssemblyQualifiedName }
                .Concat(names.Select(n => n.Key + " " + n.Value.AssemblyQualifiedName)).Concat(imports));
            var method = compiled.GetOrAdd(key, k => Compile(text, resultType, names, imports));
            try
            {
                return method.Invoke(null, new object[] { values });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static MethodInfo Compile(string text, Type resultType, List<KeyValuePair<string, Type>> names, IEnumerable<string> imports)
        {
            Assembly.Load("Microsoft.VisualBasic, Version=10.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
            var code = "Public Module Expression\r\n" +
                "    Public Function Evaluate(ByVal __values As Global.System.Collections.Generic.IDictionary(Of String, Object)) As " + TypeName(resultType) + "\r\n" +
                string.Concat(names.Select(n => string.Format("        Dim [{0}] As {1} = CType(__values(\"{0}\"), {1})\r\n", n.Key, TypeName(n.Value)))) +
                "        Return (" + text + ")\r\n" +
                "    End Function\r\n" +
                "End Module\r\n";
            var references = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name).Select(g => MetadataReference.CreateFromFile(g.First().Location));
            var options = new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optionStrict: OptionStrict.Off, optionInfer: true,
                globalImports: imports.Distinct().Select(i => GlobalImport.Parse(i)));
            var compilation = VisualBasicCompilation.Create("Expression" + Guid.NewGuid().ToString("N"), new[] { VisualBasicSyntaxTree.ParseText(code) }, references, options);
            using (var image = new MemoryStream())
            {
                var result = compilation.Emit(image);
                if (!result.Success)
                    throw new InvalidOperationException(string.Format("Compiler error(s) encountered processing expression \"{0}\".\r\n{1}", text,
                        string.Join("\r\n", result.Diagnostics.Where(d => d.Severity == DiagnosticSeverity.Error).Select(d => d.GetMessage()))));
                return Assembly.Load(image.ToArray()).GetType("Expression").GetMethod("Evaluate");
            }
        }

        private static string TypeName(Type type)
        {
            if (type.IsArray)
                return TypeName(type.GetElementType()) + "()";
            if (!type.IsGenericType)
                return "Global." + type.FullName.Replace('+', '.');
            var name = type.GetGenericTypeDefinition().FullName.Replace('+', '.');
            return "Global." + name.Substring(0, name.IndexOf('`')) + "(Of " + string.Join(", ", type.GetGenericArguments().Select(TypeName)) + ")";
        }
    }
}

namespace System.Activities
{
    /// <summary>
    /// A value written in XAML: a Visual Basic expression in [brackets], or literal text.
    /// </summary>
    internal class ActivityValue
    {
        private readonly string text;
        private readonly Type type;

        public ActivityValue(string text, Type type)
        {
            this.text = text;
            this.type = type;
        }

        /// <summary>
        /// Parses an attribute or element value: "[expression]" or a literal.
        /// </summary>
        public static ActivityValue Parse(string value, Type type)
        {
            if (value == null)
                return null;
            value = value.Trim();
            return value.StartsWith("[") && value.EndsWith("]") ? new ActivityValue(value.Substring(1, value.Length - 2), type) : new ActivityValue(null, type) { Literal = value };
        }

        public string Literal { get; private set; }

        public static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        public object Evaluate(ExecutionScope scope)
        {
            if (this.text == null)
                return Convert.ChangeType(this.Literal, this.type);
            return Microsoft.VisualBasic.Activities.VisualBasicCompiler.Evaluate(this.text, this.type, scope.Types, scope.Values, scope.Imports);
        }
    }
}
