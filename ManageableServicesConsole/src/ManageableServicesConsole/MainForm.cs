/*
 * Builds the console's one window: a VariablesPanel that fills the form, gets the
 * VariablesDbConnection connection string when the form loads and is told to clean up when the
 * form closes.
 */
using System.Configuration;
using System.Windows.Forms;
using EnterpriseVariables.Editor.UserControls;

namespace ManageableServicesConsole
{
    /// <summary>
    /// The console's window: the variables editor over the repository that VariablesDbConnection
    /// names.
    /// </summary>
    public class MainForm : Form
    {
        private readonly VariablesPanel variablesPanel = new VariablesPanel { Dock = DockStyle.Fill };

        public MainForm()
        {
            this.Text = "Manageable Services Console";
            this.ClientSize = new System.Drawing.Size(1099, 394);
            this.Controls.Add(this.variablesPanel);
            // The connection string is read at Load, not in the constructor. If the config has no
            // VariablesDbConnection entry, the indexer returns null and reading ConnectionString
            // throws.
            this.Load += (sender, e) => this.variablesPanel.Initialize(ConfigurationManager.ConnectionStrings["VariablesDbConnection"].ConnectionString);
            this.FormClosed += (sender, e) => this.variablesPanel.Cleanup();
        }
    }
}
