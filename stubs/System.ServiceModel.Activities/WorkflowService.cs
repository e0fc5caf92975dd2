// Stand-in for WF4's System.ServiceModel.Activities: the objects of a workflow service document,
// which Mono's System.Xaml builds through the XmlnsDefinition below (see README.md).
using System;
using System.Activities;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;
using System.Xaml;
using System.Xml.Linq;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/servicemodel", "System.ServiceModel.Activities")]

namespace System.ServiceModel.Activities
{
    /// <summary>
    /// A workflow service document (.xamlx): its name and its body.
    /// </summary>
    [ContentProperty("Body")]
    public class WorkflowService
    {
        public Activity Body { get; set; }

        public string ConfigurationName { get; set; }

        [TypeConverter(typeof(ServiceXNameConverter))]
        public XName Name { get; set; }
    }

    /// <summary>
    /// Receives a message of an operation of a service contract.
    /// </summary>
    public sealed class Receive : Activity
    {
        [TypeConverter(typeof(ServiceXNameConverter))]
        public XName ServiceContractName { get; set; }

        public string OperationName { get; set; }

        public bool CanCreateInstance { get; set; }
    }

    /// <summary>
    /// Reads "prefix:Name" with the prefix's XML namespace, "{namespace}Name", or a plain name.
    /// Mono's System.Xaml gives no namespace resolver here: ActivityXamlServices'
    /// builder reader hands on such names as "{namespace}Name".
    /// </summary>
    internal class ServiceXNameConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = (string)value;
            var colon = text.IndexOf(':');
            var resolver = context == null ? null : context.GetService(typeof(IXamlNamespaceResolver)) as IXamlNamespaceResolver;
            if (text.StartsWith("{") || colon < 0 || resolver == null)
                return XName.Get(text);
            return XName.Get(text.Substring(colon + 1), resolver.GetNamespace(text.Substring(0, colon)));
        }
    }
}
