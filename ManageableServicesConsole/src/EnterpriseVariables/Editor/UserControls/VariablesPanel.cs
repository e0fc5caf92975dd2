/*
 * Hosts a variables grid and a second tab page holding whichever editor fits the selected row,
 * with the grid and that one editor tab as the only two pages shown. Leaving the grid for the
 * editor tab loads the row's value into an editor chosen by its category and type, falling back to
 * plain text when loading fails. Returning to the grid writes the editor's text back into the row
 * if the row is checked out. Selecting runs before Selected and cancels the switch when the row or
 * the tab layout is not in a usable state. Initialize must run before use so the grid has data.
 */
using System;
using ManageableServicesConsole.UserControls;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;
using System.Data.Linq;
using System.ServiceModel;
using System.Collections.Generic;
using ManageableServicesConsole.Enums;

namespace EnterpriseVariables.Editor.UserControls
{
    public partial class VariablesPanel : UserControl
    {
        #region Fields

        string connectionString = null;
        /// <summary>
        /// Exposes the designer control even while its tab page is detached from the tab control.
        /// </summary>
        public WorkflowDesignerUserControl WorkflowDesigner
        {
            get { return workflowDesignerUserControl1; }
        }
        #endregion

        #region Constructors

        public VariablesPanel()
        {
            InitializeComponent();

            // The three removed pages stay alive as fields and are re-added by Selected, so the
            // expression text page starts at index 1.
            this.tabControl1.TabPages.Remove(this.tabPageXmlValue);
            this.tabControl1.TabPages.Remove(this.tabPageXamlValue);
            this.tabControl1.TabPages.Remove(this.tabPageRouter);

            #region Set Zoom for "Editor" Tab
            // 1 = 100%, 1.6 = 160%, 4 = 400%
            richTextBox1.ZoomFactor = 2.0F;
            #endregion
        }

        public void Initialize(string connectionString)
        {
            this.connectionString = connectionString;
            // The grid gets the connection string before any scopes or variables are loaded.
            variablesUserControl1.Initialize(connectionString);
            variablesUserControl1.LoadEnvironmentScopes();
            variablesUserControl1.LoadApplicationScope();
            variablesUserControl1.LoadVariables();
        }


        /// <summary>
        /// Editor pages swapped out of the tab control are no longer its children, so disposing the
        /// panel would not reach them; this disposes them explicitly.
        /// </summary>
        public void Cleanup()
        {
            tabPageExpressionText.Dispose();
            tabPageXmlValue.Dispose();
            tabPageXamlValue.Dispose();
            tabPageRouter.Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs after a tab switch has been allowed by Selecting, which has already rejected a
        /// missing row or a null checked-out flag.
        /// </summary>
        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
            // Column 0 holds the checked-out flag, column 2 the type, column 3 the value and
            // column 6 the category. The flag is dynamic so it can be used directly as a
            // condition and negated to set read-only.
            dynamic checkedOut = variablesUserControl1.SelectedRow.Cells.Cast<DataGridViewCell>()
                .FirstOrDefault(c => c.ColumnIndex == 0).Value;
            if (e.TabPage == tabPageVariables)
            {
                if (checkedOut)
                {
                    var valueCell = variablesUserControl1.SelectedRow.Cells.Cast<DataGridViewCell>()
                        .FirstOrDefault(c => c.ColumnIndex == 3);
                    string valueText = null;
                    // Index 1 holds the only editor page present, so comparing it identifies which
                    // editor's content to read back.
                    if (tabControl1.TabPages[1] == tabPageXamlValue)
                    {
                        valueText = workflowDesignerUserControl1.Xaml;
                        valueCell.ErrorText = workflowDesignerUserControl1.GetErrorMessage();
                    }
                    else if (tabControl1.TabPages[1] == tabPageXmlValue)
                        valueText = xmlNotepadPanelControl1.XmlNotepadForm.GetCurrentXmlDocument;
                    else if (tabControl1.TabPages[1] == tabPageExpressionText)
                        valueText = richTextBox1.Text;
                    else if (tabControl1.TabPages[1] == tabPageRouter)
                    {
                        valueText = routingTableUserControl1.XmlDocument;
                    }
                    // The edited text replaces column 3 of the selected row, so switching to the
                    // grid is how edits are committed.
                    variablesUserControl1.UpdateDefaultValue(variablesUserControl1.SelectedRow.Index, valueText, true);
                }
            }
            else
            {
                var variableType = variablesUserControl1.SelectedRow.Cells.Cast<DataGridViewCell>()
                    .FirstOrDefault(c => c.ColumnIndex == 2);
                var valueCell = variablesUserControl1.SelectedRow.Cells.Cast<DataGridViewCell>()
                    .FirstOrDefault(c => c.ColumnIndex == 3);
                var variableCategory = variablesUserControl1.SelectedRow.Cells.Cast<DataGridViewCell>()
                    .FirstOrDefault(c => c.ColumnIndex == 6);

                // A missing type or category sends the user back to the grid with an error on the
                // offending cell.
                if (variableType == null || variableType.Value == null)
                {
                    variableType.ErrorText = "The variable type must be selected";
                    tabControl1.SelectTab(tabPageVariables);
                }
                else if (variableCategory == null || variableCategory.Value == null)
                {
                    variableCategory.ErrorText = "The category must be selected";
                    tabControl1.SelectTab(tabPageVariables);
                }
                else if ((string)variableCategory.Value == "Activity" && variableType.Value.Equals("System.Collections.Generic.IDictionary<System.String, System.Object>"))
                {
                    try
                    {
                        workflowDesignerUserControl1.DesignerReadOnly = !checkedOut;
                        workflowDesignerUserControl1.Xaml = (string)valueCell.Value;

                        // RemoveAt(1) then Add keeps the page count at two, which Selecting
                        // requires. The check stops the nested Selected raised by SelectTab from
                        // swapping again, since that call arrives with e.TabPage already equal to
                        // the new page.
                        if (e.TabPage != tabPageXamlValue)
                        {
                            tabControl1.TabPages.RemoveAt(1);
                            tabControl1.TabPages.Add(tabPageXamlValue);
                            tabControl1.SelectTab(tabPageXamlValue);
                        }
                    }
                    catch (Exception)
                    {
                        richTextBox1.ReadOnly = !checkedOut;
                        richTextBox1.Text = (string)valueCell.Value;
                        if (e.TabPage != tabPageExpressionText)
                        {
                            tabControl1.TabPages.RemoveAt(1);
                            tabControl1.TabPages.Add(tabPageExpressionText);
                            tabControl1.SelectTab(tabPageExpressionText);
                        }
                    }
                }
                else if (variableCategory.Value.Equals("Variables") && variableType.Value.Equals("System.Xml.Linq.XElement") && string.IsNullOrEmpty(valueCell.ErrorText))
                {
                    try
                    {
                        xmlNotepadPanelControl1.XmlNotepadForm.LoadXmlDocument((string)valueCell.Value);
                        xmlNotepadPanelControl1.XmlNotepadForm.ExpandAll();
                        if (e.TabPage != tabPageXmlValue)
                        {
                            tabControl1.TabPages.RemoveAt(1);
                            tabControl1.TabPages.Add(tabPageXmlValue);
                            tabControl1.SelectTab(tabPageXmlValue);
                        }
                    }
                    catch (Exception)
                    {
                        richTextBox1.ReadOnly = !checkedOut;
                        richTextBox1.Text = (string)valueCell.Value;
                        if (e.TabPage != tabPageExpressionText)
                        {
                            tabControl1.TabPages.RemoveAt(1);
                            tabControl1.TabPages.Add(tabPageExpressionText);
                            tabControl1.SelectTab(tabPageExpressionText);
                        }
                    }
                }
                else if (variableCategory.Value.Equals("Routing") && variableType.Value.Equals("System.Xml.Linq.XElement") && string.IsNullOrEmpty(valueCell.ErrorText))
                {
                    try
                    {
                        routingTableUserControl1.ReadOnly = !checkedOut;

                        routingTableUserControl1.LoadXmlDocument((string)valueCell.Value);

                        if (e.TabPage != tabPageRouter)
                        {
                            tabControl1.TabPages.RemoveAt(1);
                            tabControl1.TabPages.Add(tabPageRouter);
                            tabControl1.SelectTab(tabPageRouter);
                        }
                    }
                    catch (Exception)
                    {
                        richTextBox1.ReadOnly = !checkedOut;
                        richTextBox1.Text = (string)valueCell.Value;
                        if (e.TabPage != tabPageExpressionText)
                        {
                            tabControl1.TabPages.RemoveAt(1);
                            tabControl1.TabPages.Add(tabPageExpressionText);
                            tabControl1.SelectTab(tabPageExpressionText);
                        }
                    }
                }
                else
                {
                    richTextBox1.ReadOnly = !checkedOut;
                    richTextBox1.Text = (string)valueCell.Value;
                    if (e.TabPage != tabPageExpressionText)
                    {
                        tabControl1.TabPages.RemoveAt(1);
                        tabControl1.TabPages.Add(tabPageExpressionText);
                        tabControl1.SelectTab(tabPageExpressionText);
                    }
                }
            }
        }


        /// <summary>
        /// Cancelling here keeps the current tab, so Selected never runs for a rejected switch.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {

            // A count other than two means the editor swap has not settled, so switching is
            // refused.
            if (variablesUserControl1.SelectedRow == null || tabControl1.TabPages.Count != 2)
            {
                e.Cancel = true;
                return;
            }

            dynamic checkedOut = variablesUserControl1.SelectedRow.Cells.Cast<DataGridViewCell>()
                .FirstOrDefault(c => c.ColumnIndex == 0).Value;
            // Rows without a checked-out flag in column 0 cannot leave the grid tab. Selected
            // relies on this when it negates checkedOut to set read-only.
            if (checkedOut == null)
            {
                e.Cancel = true;
                return;
            }

            // Only a return from the router page is checked. A return from any other editor goes
            // straight to Selected, which writes the text back.
            if (e.TabPage == tabPageVariables)
            {
                if (tabControl1.TabPages[1] == tabPageRouter)
                {
                    if (routingTableUserControl1.HasErrors)
                    {
                        e.Cancel = true;
                        return;
                    }

                    // The routing control asks about the configuration update, and a Cancel answer
                    // keeps the user on the router page.
                    DialogResult result = routingTableUserControl1.UpdateConfigForRouting();
                    e.Cancel = result == DialogResult.Cancel;
                }
            }
        }

        #endregion

    }
}
