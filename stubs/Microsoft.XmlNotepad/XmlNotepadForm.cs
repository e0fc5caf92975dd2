// Stand-in for the XML editor form of XML Notepad, which the management console hosts in its
// XmlNotepadPanelControl: a tree of the document whose attribute and text values can be edited.
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.XmlNotepad
{
    public class XmlNotepadForm : Form
    {
        private readonly TreeView treeView = new TreeView { Name = "treeView", Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox textBoxValue = new TextBox { Name = "textBoxValue", Dock = DockStyle.Bottom, Enabled = false };
        private XDocument document;

        public XmlNotepadForm()
        {
            this.Text = "XML Notepad";
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.textBoxValue);
            this.treeView.AfterSelect += (sender, e) =>
            {
                var attribute = e.Node.Tag as XAttribute;
                var element = e.Node.Tag as XElement;
                this.textBoxValue.Enabled = attribute != null || !element.HasElements;
                this.textBoxValue.Text = attribute != null ? attribute.Value : element.HasElements ? string.Empty : element.Value;
            };
            this.textBoxValue.TextChanged += (sender, e) =>
            {
                var node = this.treeView.SelectedNode;
                if (node == null || !this.textBoxValue.Enabled)
                    return;
                if (node.Tag is XAttribute)
                    ((XAttribute)node.Tag).Value = this.textBoxValue.Text;
                else
                    ((XElement)node.Tag).Value = this.textBoxValue.Text;
            };
        }

        /// <summary>
        /// The edited document as text.
        /// </summary>
        public string GetCurrentXmlDocument
        {
            get { return this.document == null ? null : this.document.ToString(); }
        }

        /// <summary>
        /// Shows the document as a tree; malformed XML throws an XmlException.
        /// </summary>
        public void LoadXmlDocument(string xml)
        {
            this.document = XDocument.Parse(xml);
            this.treeView.Nodes.Clear();
            this.treeView.Nodes.Add(Node(this.document.Root));
        }

        public void ExpandAll()
        {
            this.treeView.ExpandAll();
        }

        private static TreeNode Node(XElement element)
        {
            var node = new TreeNode(element.Name.LocalName) { Tag = element };
            node.Nodes.AddRange(element.Attributes().Where(a => !a.IsNamespaceDeclaration).Select(a => new TreeNode("@" + a.Name.LocalName) { Tag = a }).ToArray());
            node.Nodes.AddRange(element.Elements().Select(Node).ToArray());
            return node;
        }
    }
}
