/*
 * Drives three console user controls directly, without the console window: the variables grid
 * against the test repository, the XML editor hosted in a shown Form, and the routing table that
 * turns grid rows into XML. Each test reaches inner controls by name with Controls.Find(...,
 * true), so renaming a designer field breaks these lookups.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ManageableServicesConsole.UserControls;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The controls that the console's VariablesPanel hosts, each built on its own under Xvfb.
    /// </summary>
    public class ConsoleControlsTests
    {
        [Fact]
        public void The_variables_grid_saves_a_new_value_to_the_repository()
        {
            // The variable and a Targets row are set up first, so the grid's combo columns have
            // App.Grid and 7 to list. The App.Grid target is deleted before the insert, so reruns
            // do not add duplicates.
            Repository.AddVariable("grid.Value", "Int32", "1");
            Repository.Scalar("delete from Targets where deployedApplicationFullName = 'App.Grid'; insert into Targets (name, deployedApplicationFullName, scope) values ('grid-machine', 'App.Grid', 7)");
            // These calls run before the grid is read. Afterwards column 4 lists the applications
            // and column 5 the scope values taken from Targets.
            var control = new VariablesUserControl();
            control.Initialize(Repository.ConnectionString);
            control.LoadEnvironmentScopes();
            control.LoadApplicationScope();
            control.LoadVariables();
            var grid = (DataGridView)control.Controls.Find("dataGridView", true)[0];

            Assert.Contains("App.Grid", ((DataGridViewComboBoxColumn)grid.Columns[4]).Items.Cast<object>());
            Assert.Contains(7, ((DataGridViewComboBoxColumn)grid.Columns[5]).Items.Cast<object>());
            // Column 1 holds the variable name. Selecting the row must show through SelectedRow,
            // and column 6 holds the table name Variables.
            var row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == "grid.Value");
            row.Selected = true;
            Assert.Same(row, control.SelectedRow);
            Assert.Equal("Variables", row.Cells[6].Value);

            // The edit is written straight to the repository, so the stored defaultValue is read
            // back with SQL rather than taken from the grid.
            control.UpdateDefaultValue(row.Index, "2 + 3", true);

            Assert.Equal("2 + 3", Repository.Scalar("select defaultValue from Variables where name = 'grid.Value'"));
        }

        [Fact]
        public void The_xml_editor_edits_a_value_and_refuses_malformed_xml()
        {
            // The control is placed in a Form that is shown before the document is loaded, and the
            // Form is closed at the end.
            var control = new XmlNotepadPanelControl();
            var window = new Form();
            window.Controls.Add(control);
            window.Show();
            control.XmlNotepadForm.LoadXmlDocument("<order><zip>98052</zip></order>");
            control.XmlNotepadForm.ExpandAll();
            var tree = (TreeView)control.XmlNotepadForm.Controls.Find("treeView", true)[0];

            // Nodes[0].Nodes[0] is the zip element under order. Typing into textBoxValue then
            // changes the text that GetCurrentXmlDocument returns.
            tree.SelectedNode = tree.Nodes[0].Nodes[0];
            control.XmlNotepadForm.Controls.Find("textBoxValue", true)[0].Text = "10001";

            Assert.Contains("<zip>10001</zip>", control.XmlNotepadForm.GetCurrentXmlDocument);
            // An unclosed root element makes LoadXmlDocument throw XmlException.
            Assert.Throws<XmlException>(() => control.XmlNotepadForm.LoadXmlDocument("<order>"));
            window.Close();
        }

        [Fact]
        public void The_routing_table_writes_its_rows_into_the_named_filter_table()
        {
            var control = new RoutingTableMetadataUserControl();
            // An empty string starts the control with no rows, yet its output still names the
            // filter table routingTable1.
            control.LoadXmlDocument("");
            var grid = (DataGridView)control.Controls.Find("dataGridView", true)[0];

            // The five cells are filter name, filter type, filter data, endpoint and priority. As
            // the asserted XML shows, one row gives one filter element and one add entry in the
            // filter table.
            grid.Rows.Add("toOrders", "Action", "urn:orders/Submit", "endpointTP", "1");
            Assert.False(control.HasErrors);
            var config = control.XmlDocument;

            Assert.Contains("<filter name=\"toOrders\" filterType=\"Action\" filterData=\"urn:orders/Submit\" />", config);
            Assert.Contains("<filterTable name=\"routingTable1\">", config);
            Assert.Contains("<add filterName=\"toOrders\" endpointName=\"endpointTP\" priority=\"1\" />", config);
            // A row with only the name and type set makes HasErrors true.
            grid.Rows.Add("toNotify", "MatchAll", null, null, null);
            Assert.True(control.HasErrors);
        }
    }
}
