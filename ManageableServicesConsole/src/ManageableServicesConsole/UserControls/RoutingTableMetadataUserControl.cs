/*
 * Edits the entries of one routing filter table inside a routing-service configuration held as
 * text. LoadXmlDocument stores that text, finds the table named by the routing behavior's
 * filterTableName and fills the grid with one row per add entry, joined by name to its filter.
 * XmlDocument parses the stored text again, swaps that table's entries and their filters for the
 * grid rows, and returns the new text. UpdateConfigForRouting asks the user, then either commits
 * the grid into the stored text or reloads the grid from it. LoadXmlDocument must run first,
 * because both of the others parse the stored text and XDocument.Parse throws on null.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace ManageableServicesConsole.UserControls
{
    /// <summary>
    /// Edits the routing table of a routing-service configuration: the filter table that the
    /// routing behavior names, a row for each of its entries (filter name, filter type, filter
    /// data, endpoint name, priority).
    /// </summary>
    public class RoutingTableMetadataUserControl : UserControl
    {
        /// <summary>
        /// The choices in the filter type column. The chosen value is written unchanged into the
        /// filterType attribute.
        /// </summary>
        private static readonly string[] FilterTypes = { "Action", "EndpointAddress", "EndpointAddressPrefix", "And", "Custom", "EndpointName", "MatchAll", "XPath" };

        private readonly DataGridView dataGridView = new DataGridView { Name = "dataGridView", Dock = DockStyle.Fill };
        /// <summary>
        /// The configuration text last loaded or kept. The grid rows are edits made against it, and
        /// XmlDocument rebuilds its output from it.
        /// </summary>
        private string configuration;

        public RoutingTableMetadataUserControl()
        {
            var filterType = new DataGridViewComboBoxColumn { Name = "filterType", HeaderText = "Filter type" };
            filterType.Items.AddRange(FilterTypes);
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "filterName", HeaderText = "Filter name" });
            this.dataGridView.Columns.Add(filterType);
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "filterData", HeaderText = "Filter data" });
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "endpointName", HeaderText = "Endpoint name" });
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "priority", HeaderText = "Priority" });
            this.Controls.Add(this.dataGridView);
        }

        public bool ReadOnly
        {
            get { return this.dataGridView.ReadOnly; }
            set
            {
                // Read-only also hides the new-row line and blocks deleting rows, so the row count
                // cannot change either.
                this.dataGridView.ReadOnly = value;
                this.dataGridView.AllowUserToAddRows = !value;
                this.dataGridView.AllowUserToDeleteRows = !value;
            }
        }

        public bool EnableFinish { get; set; }

        /// <summary>
        /// True when a row lacks its filter name or its endpoint name.
        /// </summary>
        public bool HasErrors
        {
            // Rows returns cells in column order, so r[0] is the filter name and r[3] the endpoint
            // name. An empty grid reports no errors.
            get { return this.Rows().Any(r => string.IsNullOrEmpty(r[0]) || string.IsNullOrEmpty(r[3])); }
        }

        /// <summary>
        /// The configuration with the edited table: its filters and its entries.
        /// </summary>
        public string XmlDocument
        {
            get
            {
                // Each get parses the stored text again. Reading this property leaves the stored
                // configuration unchanged until UpdateConfigForRouting keeps the result.
                var config = XDocument.Parse(this.configuration);
                // The root must contain system.serviceModel. Without it serviceModel is null and
                // the call to Child throws.
                var serviceModel = config.Root.Element("system.serviceModel");
                // Child adds routing, filters and filterTables when they are missing, so the
                // output always contains that path.
                var routing = Child(serviceModel, "routing");
                var filters = Child(routing, "filters");
                var tables = Child(routing, "filterTables");
                var name = TableName(config);
                var table = tables.Elements("filterTable").FirstOrDefault(t => (string)t.Attribute("name") == name);
                if (table == null)
                    tables.Add(table = new XElement("filterTable", new XAttribute("name", name)));
                // Removes the filters named by the table's current entries before the entries
                // themselves go. This order is needed because RemoveNodes below discards those
                // names. Filters that no entry of this table names are kept.
                foreach (var entry in table.Elements("add"))
                    filters.Elements("filter").Where(f => (string)f.Attribute("name") == (string)entry.Attribute("filterName")).Remove();
                // RemoveNodes clears every child of the table, including comments, so the table is
                // rebuilt from the grid alone.
                table.RemoveNodes();
                foreach (var row in this.Rows())
                {
                    // Each row yields a filter and an add entry with the same name. A null filter
                    // type falls back to MatchAll, and XElement ignores a null content item, so an
                    // empty filter data or priority leaves that attribute out. Example: row {"f1",
                    // null, null, "ep", "2"} gives filter name="f1" filterType="MatchAll" and add
                    // filterName="f1" endpointName="ep" priority="2".
                    filters.Add(new XElement("filter", new XAttribute("name", row[0] ?? string.Empty), new XAttribute("filterType", row[1] ?? "MatchAll"),
                        string.IsNullOrEmpty(row[2]) ? null : new XAttribute("filterData", row[2])));
                    table.Add(new XElement("add", new XAttribute("filterName", row[0] ?? string.Empty), new XAttribute("endpointName", row[3] ?? string.Empty),
                        string.IsNullOrEmpty(row[4]) ? null : new XAttribute("priority", row[4])));
                }
                return config.ToString();
            }
        }

        /// <summary>
        /// Shows the table of the configuration; an empty value starts from Templates.RouterConfig.
        /// </summary>
        public void LoadXmlDocument(string xml)
        {
            // A null or empty value loads the template instead. XmlDocument later rebuilds from
            // whatever is stored here.
            this.configuration = string.IsNullOrEmpty(xml) ? Templates.RouterConfig : xml;
            var config = XDocument.Parse(this.configuration);
            // Chained Elements calls yield an empty sequence, not null, when a level is missing. A
            // configuration without routing therefore shows an empty grid.
            var routing = config.Root.Elements("system.serviceModel").Elements("routing");
            var name = TableName(config);
            this.dataGridView.Rows.Clear();
            // Only entries of the table the behavior names become rows. Other filter tables stay
            // in the stored text and pass through XmlDocument untouched.
            foreach (var entry in routing.Elements("filterTables").Elements("filterTable").Where(t => (string)t.Attribute("name") == name).Elements("add"))
            {
                // The first filter whose name matches the entry's filterName supplies the type and
                // data. With no match, those two cells stay empty.
                var filter = routing.Elements("filters").Elements("filter").FirstOrDefault(f => (string)f.Attribute("name") == (string)entry.Attribute("filterName"));
                this.dataGridView.Rows.Add((string)entry.Attribute("filterName"), filter == null ? null : (string)filter.Attribute("filterType"),
                    filter == null ? null : (string)filter.Attribute("filterData"), (string)entry.Attribute("endpointName"), (string)entry.Attribute("priority"));
            }
        }

        /// <summary>
        /// Asks whether to keep the edits: Yes keeps them, No drops them, Cancel stays in the
        /// editor.
        /// </summary>
        public DialogResult UpdateConfigForRouting()
        {
            // Yes commits the grid into the stored configuration through XmlDocument. No reloads
            // the grid from the unchanged configuration, which drops the edits. Cancel changes
            // nothing, and the caller decides from the result whether to leave.
            var result = MessageBox.Show(this, "Keep the changes of the routing table?", "Routing table", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
                this.configuration = this.XmlDocument;
            else if (result == DialogResult.No)
                this.LoadXmlDocument(this.configuration);
            return result;
        }

        private static string TableName(XDocument config)
        {
            // Takes the first routing element under any service behavior. When several behaviors
            // exist, only that first one's table is edited.
            var behavior = config.Root.Elements("system.serviceModel").Elements("behaviors").Elements("serviceBehaviors").Elements("behavior").Elements("routing").FirstOrDefault();
            return behavior == null ? null : (string)behavior.Attribute("filterTableName");
        }

        private static XElement Child(XElement parent, string name)
        {
            // Returns the first child with that name, or appends a new empty one to the end of
            // parent.
            var child = parent.Element(name);
            if (child == null)
                parent.Add(child = new XElement(name));
            return child;
        }

        private string[][] Rows()
        {
            // Skips the uncommitted new-row line. Each array holds one string per column in column
            // order, with null for an empty cell.
            return this.dataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value == null ? null : c.Value.ToString()).ToArray()).ToArray();
        }
    }
}
