// Stand-in for WF4's System.Activities: reading workflows from XAML (see README.md).
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xaml;
using System.Xml.Linq;

namespace System.Activities.XamlIntegration
{
    public static class ActivityXamlServices
    {
        private const string ActivitiesNamespace = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
        private static readonly XNamespace XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Reads an &lt;Activity x:Class&gt; document: its x:Members arguments and a body of
        /// Sequence, Assign, WriteLine and Throw. Its clr-namespace declarations are the
        /// expressions' imports.
        /// </summary>
        public static Activity Load(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            var workflow = new WorkflowDefinition { DisplayName = (string)root.Attribute(XamlNamespace + "Class") };
            workflow.Imports = root.Attributes().Where(a => a.IsNamespaceDeclaration && a.Value.StartsWith("clr-namespace:"))
                .Select(a => a.Value.Substring("clr-namespace:".Length).Split(';')[0]).Distinct().ToList();
            foreach (var member in root.Elements(XamlNamespace + "Members").Elements(XamlNamespace + "Property"))
            {
                var argument = Regex.Match((string)member.Attribute("Type"), @"^\s*(In|Out|InOut)Argument\((.*)\)\s*$");
                workflow.Members.Add(new ArgumentInfo
                {
                    Name = (string)member.Attribute("Name"),
                    Direction = argument.Success ? (ArgumentDirection)Enum.Parse(typeof(ArgumentDirection), argument.Groups[1].Value) : ArgumentDirection.In,
                    Type = ResolveType(argument.Success ? argument.Groups[2].Value : (string)member.Attribute("Type"), member)
                });
            }
            var body = root.Name.LocalName == "Activity" ? Children(root) : new[] { root };
            workflow.Body = body.Select(ReadActivity).FirstOrDefault();
            return workflow;
        }

        /// <summary>
        /// Reads an &lt;Activity x:Class&gt; document as an ActivityBuilder whose Implementation
        /// is the document's body; any other document is read as it is.
        /// </summary>
        public static XamlReader CreateBuilderReader(XamlReader innerReader)
        {
            return new BuilderReader(innerReader);
        }

        private static IEnumerable<XElement> Children(XElement element)
        {
            return element.Elements().Where(e => !e.Name.LocalName.Contains('.') && e.Name.Namespace != XamlNamespace);
        }

        private static Activity ReadActivity(XElement element)
        {
            switch (element.Name.LocalName)
            {
                case "Sequence":
                    var sequence = new Sequence { DisplayName = (string)element.Attribute("DisplayName") };
                    foreach (var variable in element.Elements(element.Name + ".Variables").Elements())
                    {
                        var type = ResolveType((string)variable.Attribute(XamlNamespace + "TypeArguments"), variable);
                        sequence.Variables.Add(new KeyValuePair<ArgumentInfo, ActivityValue>(new ArgumentInfo { Name = (string)variable.Attribute("Name"), Type = type },
                            ActivityValue.Parse(PropertyText(variable, "Default"), type)));
                    }
                    foreach (var child in Children(element))
                        sequence.Activities.Add(ReadActivity(child));
                    return sequence;
                case "Assign":
                    var typeName = (string)element.Attribute(XamlNamespace + "TypeArguments")
                        ?? element.Elements(element.Name + ".Value").Elements().Select(e => (string)e.Attribute(XamlNamespace + "TypeArguments")).FirstOrDefault();
                    return new Assign
                    {
                        To = PropertyText(element, "To").Trim().TrimStart('[').TrimEnd(']').Trim(),
                        Value = PropertyText(element, "Value"),
                        Type = typeName == null ? null : ResolveType(typeName, element)
                    };
                case "WriteLine":
                    return new WriteLine { Text = ActivityValue.Parse(PropertyText(element, "Text"), typeof(string)) };
                case "Throw":
                    return new Throw { Exception = ActivityValue.Parse(PropertyText(element, "Exception"), typeof(Exception)) };
                default:
                    // Only Sequence, Assign, WriteLine and Throw elements are read here, and any
                    // other activity element throws, unlike WF4's ActivityXamlServices.Load, which
                    // builds whatever activity types the XAML schema context resolves.
                    throw new XamlObjectWriterException(string.Format("Activity '{0}' is not supported", element.Name.LocalName));
            }
        }

        /// <summary>
        /// A property's text, written as an attribute or as a property element that holds it or
        /// an argument element with it.
        /// </summary>
        private static string PropertyText(XElement element, string name)
        {
            var attribute = element.Attribute(name);
            if (attribute != null)
                return attribute.Value;
            var property = element.Element(element.Name + "." + name);
            if (property == null)
                return null;
            return property.HasElements ? property.Elements().First().Value : property.Value;
        }

        /// <summary>
        /// Resolves a XAML type name: x: primitives, clr-namespace prefixes and generics written
        /// "T(A, B)".
        /// </summary>
        private static Type ResolveType(string text, XElement context)
        {
            int position = 0;
            return ResolveType(text, ref position, context);
        }

        private static Type ResolveType(string text, ref int position, XElement context)
        {
            int start = position;
            while (position < text.Length && "(),".IndexOf(text[position]) < 0)
                position++;
            var qualifiedName = text.Substring(start, position - start).Trim();
            var arguments = new List<Type>();
            if (position < text.Length && text[position] == '(')
            {
                do
                {
                    position++;
                    arguments.Add(ResolveType(text, ref position, context));
                }
                while (text[position] == ',');
                position++;
            }
            var parts = qualifiedName.Split(':');
            var name = parts.Last() + (arguments.Count > 0 ? "`" + arguments.Count : string.Empty);
            var xmlns = parts.Length == 2 ? context.GetNamespaceOfPrefix(parts[0]) : context.GetDefaultNamespace();
            Type type = null;
            if (xmlns == XamlNamespace)
                type = Type.GetType("System." + name) ?? Type.GetType("System." + name + ", System");
            else if (xmlns != null && xmlns.NamespaceName.StartsWith("clr-namespace:"))
            {
                var clr = xmlns.NamespaceName.Substring("clr-namespace:".Length).Split(';');
                var assemblyName = clr.Length > 1 ? clr[1].Substring(clr[1].IndexOf('=') + 1) : null;
                var assembly = assemblyName == null ? null : AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName) ?? Assembly.Load(assemblyName);
                type = assembly == null ? Type.GetType(clr[0] + "." + name) : assembly.GetType(clr[0] + "." + name);
            }
            else if (xmlns == ActivitiesNamespace)
                type = typeof(Activity).Assembly.GetType("System.Activities." + name);
            if (type == null)
                throw new XamlObjectWriterException(string.Format("Type '{0}' cannot be resolved", qualifiedName));
            return arguments.Count > 0 ? type.MakeGenericType(arguments.ToArray()) : type;
        }
    }
}

namespace System.Activities.XamlIntegration
{
    /// <summary>
    /// Passes the inner reader's nodes through; a root Activity becomes an ActivityBuilder whose
    /// Name is x:Class and whose Implementation is the body, and its other members are left out.
    /// A "prefix:Name" value of an XName member is handed on as "{namespace}Name", since Mono's
    /// System.Xaml gives its type converters no namespace resolver.
    /// </summary>
    internal class BuilderReader : System.Activities.Debugger.XamlDebuggerXmlReader
    {
        private readonly XamlReader inner;
        private readonly XamlType builderType;
        private int depth;
        private bool isBuilder;
        private XamlType type;
        private XamlMember member;
        private XamlMember currentMember;
        private object value;
        private readonly Dictionary<string, string> namespaces = new Dictionary<string, string>();

        public BuilderReader(XamlReader inner)
            : base(inner, null)
        {
            this.inner = inner;
            this.builderType = inner.SchemaContext.GetXamlType(typeof(ActivityBuilder));
        }

        public override XamlMember Member
        {
            get { return this.member ?? this.inner.Member; }
        }

        public override XamlType Type
        {
            get { return this.type ?? this.inner.Type; }
        }

        public override object Value
        {
            get { return this.value ?? this.inner.Value; }
        }

        public override bool Read()
        {
            int skip = 0;
            while (this.inner.Read())
            {
                this.type = null;
                this.member = null;
                this.value = null;
                var node = this.inner.NodeType;
                if (node == XamlNodeType.NamespaceDeclaration)
                    this.namespaces[this.inner.Namespace.Prefix] = this.inner.Namespace.Namespace;
                else if (node == XamlNodeType.StartMember)
                    this.currentMember = this.inner.Member;
                else if (node == XamlNodeType.Value && this.currentMember != null && this.currentMember.Type.UnderlyingType == typeof(XName)
                    && this.inner.Value is string && ((string)this.inner.Value).Contains(":") && !((string)this.inner.Value).StartsWith("{"))
                {
                    var parts = ((string)this.inner.Value).Split(new[] { ':' }, 2);
                    this.value = "{" + this.namespaces[parts[0]] + "}" + parts[1];
                }
                if (skip > 0)
                {
                    skip += node == XamlNodeType.StartObject || node == XamlNodeType.GetObject || node == XamlNodeType.StartMember ? 1
                        : node == XamlNodeType.EndObject || node == XamlNodeType.EndMember ? -1 : 0;
                    continue;
                }
                if (node == XamlNodeType.StartObject || node == XamlNodeType.GetObject)
                    this.depth++;
                else if (node == XamlNodeType.EndObject)
                    this.depth--;
                if (node == XamlNodeType.StartObject && this.depth == 1 && this.inner.Type.UnderlyingType == typeof(Activity))
                {
                    this.isBuilder = true;
                    this.type = this.builderType;
                }
                else if (node == XamlNodeType.StartMember && this.isBuilder && this.depth == 1)
                {
                    if (this.inner.Member == XamlLanguage.Class)
                        this.member = this.builderType.GetMember("Name");
                    else if (this.inner.Member == XamlLanguage.UnknownContent)
                        this.member = this.builderType.GetMember("Implementation");
                    else
                    {
                        // Any other member of the root Activity, x:Members included, is dropped
                        // together with its nested nodes, whereas WF4's builder reader turns
                        // x:Members into the ActivityBuilder's Properties.
                        skip = 1;
                        continue;
                    }
                }
                return true;
            }
            return false;
        }
    }
}

namespace System.Activities.Debugger
{
    /// <summary>
    /// Passes the underlying reader's nodes through, with their line information.
    /// </summary>
    public class XamlDebuggerXmlReader : XamlReader, IXamlLineInfo
    {
        private readonly XamlReader underlyingReader;

        /// <summary>
        /// The textReader argument is ignored in this stub, so line information comes only from the
        /// underlying reader when it has some; WF4's XamlDebuggerXmlReader uses the text to attach
        /// source locations.
        /// </summary>
        public XamlDebuggerXmlReader(XamlReader underlyingReader, TextReader textReader)
        {
            this.underlyingReader = underlyingReader;
        }

        public override bool IsEof
        {
            get { return this.underlyingReader.IsEof; }
        }

        public override XamlMember Member
        {
            get { return this.underlyingReader.Member; }
        }

        public override NamespaceDeclaration Namespace
        {
            get { return this.underlyingReader.Namespace; }
        }

        public override XamlNodeType NodeType
        {
            get { return this.underlyingReader.NodeType; }
        }

        public override XamlSchemaContext SchemaContext
        {
            get { return this.underlyingReader.SchemaContext; }
        }

        public override XamlType Type
        {
            get { return this.underlyingReader.Type; }
        }

        public override object Value
        {
            get { return this.underlyingReader.Value; }
        }

        public bool HasLineInfo
        {
            get { return this.underlyingReader is IXamlLineInfo && ((IXamlLineInfo)this.underlyingReader).HasLineInfo; }
        }

        public int LineNumber
        {
            get { return this.HasLineInfo ? ((IXamlLineInfo)this.underlyingReader).LineNumber : 0; }
        }

        public int LinePosition
        {
            get { return this.HasLineInfo ? ((IXamlLineInfo)this.underlyingReader).LinePosition : 0; }
        }

        public override bool Read()
        {
            return this.underlyingReader.Read();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ((IDisposable)this.underlyingReader).Dispose();
            base.Dispose(disposing);
        }
    }
}
