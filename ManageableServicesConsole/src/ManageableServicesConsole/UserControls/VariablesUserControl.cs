/*
 * Shows every variable of the repository in a grid and writes each cell edit straight back.
 * Initialize stores the connection string. LoadEnvironmentScopes and LoadApplicationScope fill the
 * scope drop-downs from the deployment targets, each through its own short-lived data context.
 * LoadVariables opens the long-lived context, which owns the loaded Variable objects, and puts
 * each object in its row's Tag. CellValueChanged and UpdateDefaultValue copy a row back into its
 * Variable and submit through that same context, so LoadVariables must run before any save. The
 * loading flag keeps cell writes made by code from triggering saves.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ManageableServicesConsole.Enums;
using WelvaLix.EnterpriseVariables;

namespace ManageableServicesConsole.UserControls
{
    /// <summary>
    /// The grid of the repository's variables. Its columns, which VariablesPanel reads by index:
    /// 0 checkOut, 1 name, 2 variableType, 3 defaultValue (its ErrorText is the row's errorText),
    /// 4 applicationScope, 5 environmentScope, 6 category by name. An edited cell is saved to the
    /// repository at once.
    /// </summary>
    public class VariablesUserControl : UserControl
    {
        /// <summary>
        /// The types offered in the type column. LoadVariables adds any other type found in the
        /// repository, so a loaded row's type is always among the items.
        /// </summary>
        private static readonly string[] VariableTypes = { "String", "Int32", "Int64", "Boolean", "Double", "Decimal", "DateTime", "TimeSpan", "Guid",
            "System.Xml.Linq.XElement", "System.Collections.Generic.List<System.String>", "System.Collections.Generic.IDictionary<System.String, System.Object>" };

        /// <summary>
        /// Users cannot add or delete rows. Rows come only from LoadVariables, which is what gives
        /// each row the Variable in its Tag that Save casts back.
        /// </summary>
        private readonly DataGridView dataGridView = new DataGridView { Name = "dataGridView", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false };
        /// <summary>
        /// The combo columns are kept as fields so the Load methods and Offer can refill their item
        /// lists.
        /// </summary>
        private readonly DataGridViewComboBoxColumn variableTypeColumn = new DataGridViewComboBoxColumn { Name = "variableType", HeaderText = "Type" };
        private readonly DataGridViewComboBoxColumn applicationScopeColumn = new DataGridViewComboBoxColumn { Name = "applicationScope", HeaderText = "Application scope" };
        private readonly DataGridViewComboBoxColumn environmentScopeColumn = new DataGridViewComboBoxColumn { Name = "environmentScope", HeaderText = "Environment scope" };
        private readonly DataGridViewComboBoxColumn categoryColumn = new DataGridViewComboBoxColumn { Name = "category", HeaderText = "Category" };
        private string connectionString;
        /// <summary>
        /// The context opened by LoadVariables and kept for saving. The Variable objects in row
        /// Tags belong to it, and its SubmitChanges writes their edits. Each LoadVariables call
        /// replaces it with a new context.
        /// </summary>
        private RepositoryDataContext repository;
        /// <summary>
        /// Set while code writes cells, so CellValueChanged does not save during loading or during
        /// the write in UpdateDefaultValue.
        /// </summary>
        private bool loading;

        public VariablesUserControl()
        {
            this.variableTypeColumn.Items.AddRange(VariableTypes);
            this.categoryColumn.Items.AddRange(Enum.GetNames(typeof(Category)));
            this.dataGridView.Columns.Add(new DataGridViewCheckBoxColumn { Name = "checkOut", HeaderText = "Checked out" });
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "name", HeaderText = "Name" });
            this.dataGridView.Columns.Add(this.variableTypeColumn);
            this.dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "defaultValue", HeaderText = "Value" });
            this.dataGridView.Columns.Add(this.applicationScopeColumn);
            this.dataGridView.Columns.Add(this.environmentScopeColumn);
            this.dataGridView.Columns.Add(this.categoryColumn);
            this.dataGridView.CellValueChanged += (sender, e) =>
            {
                // Skips header cells (row index -1) and writes made while loading is set. Any
                // other value change saves the whole row.
                if (e.RowIndex >= 0 && !this.loading)
                    this.Save(this.dataGridView.Rows[e.RowIndex]);
            };
            this.Controls.Add(this.dataGridView);
        }

        public bool IsServiceConfigResource { get; set; }

        public Guid ResourceId { get; set; }

        /// <summary>
        /// The selected row, or null when no row is selected.
        /// </summary>
        public DataGridViewRow SelectedRow
        {
            // MultiSelect is off, so at most one row is ever selected.
            get { return this.dataGridView.SelectedRows.Count == 0 ? null : this.dataGridView.SelectedRows[0]; }
        }

        public void Initialize(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Offers 0 and the scopes of the deployment targets.
        /// </summary>
        public void LoadEnvironmentScopes()
        {
            // Opens its own context and disposes it after reading. This context is separate from
            // the one that LoadVariables keeps.
            using (var targets = new RepositoryDataContext(this.connectionString))
            {
                this.environmentScopeColumn.Items.Clear();
                // 0 is always offered. Example: targets with scopes 3, 1 and 3 give the items 0,
                // 1, 3. The items are boxed ints, matching the values LoadVariables puts in the
                // column. Clear also drops values that Offer added, so call this before
                // LoadVariables.
                this.environmentScopeColumn.Items.AddRange(new[] { 0 }.Concat(targets.Targets.Where(t => t.scope != null).Select(t => t.scope.Value)).Distinct().OrderBy(s => s).Cast<object>().ToArray());
            }
        }

        /// <summary>
        /// Offers "*" and the applications of the deployment targets.
        /// </summary>
        public void LoadApplicationScope()
        {
            using (var targets = new RepositoryDataContext(this.connectionString))
            {
                this.applicationScopeColumn.Items.Clear();
                // "*" comes first, then the target application names in first-seen order with
                // duplicates removed. Unlike the environment scopes, these are not sorted.
                this.applicationScopeColumn.Items.AddRange(new[] { "*" }.Concat(targets.Targets.Where(t => t.deployedApplicationFullName != null).Select(t => t.deployedApplicationFullName)).Distinct().ToArray());
            }
        }

        public void LoadVariables()
        {
            this.repository = new RepositoryDataContext(this.connectionString);
            this.loading = true;
            try
            {
                // Any CellValueChanged raised while rows are cleared and refilled is ignored,
                // because loading is set.
                this.dataGridView.Rows.Clear();
                foreach (var variable in this.repository.Variables.OrderBy(v => v.name))
                {
                    // Values found in the data join their drop-downs before the row is added, so
                    // each cell value is among its column's items.
                    Offer(this.variableTypeColumn, variable.variableType);
                    Offer(this.applicationScopeColumn, variable.applicationScope);
                    Offer(this.environmentScopeColumn, variable.environmentScope);
                    // Values go in column order. The category is shown by its Category name, so 1
                    // becomes "Activity". A number that Category does not define gives a null name
                    // and an empty cell.
                    var row = this.dataGridView.Rows[this.dataGridView.Rows.Add(variable.checkOut, variable.name, variable.variableType, variable.defaultValue,
                        variable.applicationScope, variable.environmentScope, variable.category == null ? null : Enum.GetName(typeof(Category), variable.category))];
                    row.Tag = variable;
                    // The stored error text is shown as the value cell's error mark. Null becomes
                    // empty, which clears the mark.
                    row.Cells[3].ErrorText = variable.errorText ?? string.Empty;
                }
            }
            finally
            {
                // Reset in finally so a failed load does not leave saving switched off.
                this.loading = false;
            }
        }

        /// <summary>
        /// Puts the text into the row's value cell; save writes the row to the repository at once.
        /// </summary>
        public void UpdateDefaultValue(int rowIndex, string text, bool save)
        {
            var row = this.dataGridView.Rows[rowIndex];
            // Writing with loading set stops CellValueChanged from saving by itself, so only the
            // save argument decides whether the repository is written.
            this.loading = true;
            try
            {
                row.Cells[3].Value = text;
            }
            finally
            {
                this.loading = false;
            }
            if (save)
                this.Save(row);
        }

        private static void Offer(DataGridViewComboBoxColumn column, object value)
        {
            // Adds a value to the column's choices at most once. Null is never added.
            if (value != null && !column.Items.Contains(value))
                column.Items.Add(value);
        }

        private void Save(DataGridViewRow row)
        {
            // Copies every column back into the row's Variable and then submits.
            var variable = (Variable)row.Tag;
            variable.checkOut = (bool?)row.Cells[0].Value;
            variable.name = (string)row.Cells[1].Value;
            variable.variableType = (string)row.Cells[2].Value;
            variable.defaultValue = (string)row.Cells[3].Value;
            // An empty error mark is stored as null, the reverse of what LoadVariables does.
            variable.errorText = string.IsNullOrEmpty(row.Cells[3].ErrorText) ? null : row.Cells[3].ErrorText;
            variable.applicationScope = (string)row.Cells[4].Value;
            // The cell holds a boxed int, taken from the scope items or from the data, so unboxing
            // to int? succeeds.
            variable.environmentScope = (int?)row.Cells[5].Value;
            // The category name is turned back into its number, so "Routing" becomes 2. An empty
            // cell stores null.
            variable.category = row.Cells[6].Value == null ? (int?)null : (int)Enum.Parse(typeof(Category), (string)row.Cells[6].Value);
            variable.updatedDT = DateTime.Now;
            // SubmitChanges writes every pending change the context tracks, not only this row's.
            this.repository.SubmitChanges();
        }
    }
}
