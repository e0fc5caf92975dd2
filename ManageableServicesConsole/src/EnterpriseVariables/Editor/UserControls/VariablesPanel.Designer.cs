namespace EnterpriseVariables.Editor.UserControls
{
    partial class VariablesPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VariablesPanel));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageVariables = new System.Windows.Forms.TabPage();
            this.variablesUserControl1 = new ManageableServicesConsole.UserControls.VariablesUserControl();
            this.tabPageExpressionText = new System.Windows.Forms.TabPage();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.tabPageXmlValue = new System.Windows.Forms.TabPage();
            this.xmlNotepadPanelControl1 = new ManageableServicesConsole.UserControls.XmlNotepadPanelControl();
            this.tabPageXamlValue = new System.Windows.Forms.TabPage();
            this.workflowDesignerUserControl1 = new ManageableServicesConsole.UserControls.WorkflowDesignerUserControl();
            this.tabPageRouter = new System.Windows.Forms.TabPage();
            this.routingTableUserControl1 = new ManageableServicesConsole.UserControls.RoutingTableMetadataUserControl();
            this.tabControl1.SuspendLayout();
            this.tabPageVariables.SuspendLayout();
            this.tabPageExpressionText.SuspendLayout();
            this.tabPageXmlValue.SuspendLayout();
            this.tabPageXamlValue.SuspendLayout();
            this.tabPageRouter.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageVariables);
            this.tabControl1.Controls.Add(this.tabPageExpressionText);
            this.tabControl1.Controls.Add(this.tabPageXmlValue);
            this.tabControl1.Controls.Add(this.tabPageXamlValue);
            this.tabControl1.Controls.Add(this.tabPageRouter);
            this.tabControl1.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.tabControl1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.tabControl1.Location = new global::System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new global::System.Drawing.Size(1099, 394);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // tabPageVariables
            // 
            this.tabPageVariables.Controls.Add(this.variablesUserControl1);
            this.tabPageVariables.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.tabPageVariables.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageVariables.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.tabPageVariables.Location = new global::System.Drawing.Point(4, 22);
            this.tabPageVariables.Name = "tabPageVariables";
            this.tabPageVariables.Padding = new global::System.Windows.Forms.Padding(3);
            this.tabPageVariables.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.tabPageVariables.Size = new global::System.Drawing.Size(1091, 368);
            this.tabPageVariables.TabIndex = 0;
            this.tabPageVariables.Text = "Variables";
            this.tabPageVariables.UseVisualStyleBackColor = true;
            // 
            // variablesUserControl1
            // 
            this.variablesUserControl1.AutoValidate = global::System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.variablesUserControl1.BackColor = global::System.Drawing.Color.AliceBlue;
            this.variablesUserControl1.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.variablesUserControl1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.variablesUserControl1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.variablesUserControl1.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.variablesUserControl1.IsServiceConfigResource = false;
            this.variablesUserControl1.Location = new global::System.Drawing.Point(3, 3);
            this.variablesUserControl1.Name = "variablesUserControl1";
            this.variablesUserControl1.ResourceId = new global::System.Guid("00000000-0000-0000-0000-000000000000");
            this.variablesUserControl1.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.variablesUserControl1.Size = new global::System.Drawing.Size(1085, 362);
            this.variablesUserControl1.TabIndex = 0;
            // 
            // tabPageExpressionText
            // 
            this.tabPageExpressionText.Controls.Add(this.richTextBox1);
            this.tabPageExpressionText.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.tabPageExpressionText.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageExpressionText.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.tabPageExpressionText.Location = new global::System.Drawing.Point(4, 22);
            this.tabPageExpressionText.Name = "tabPageExpressionText";
            this.tabPageExpressionText.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.tabPageExpressionText.Size = new global::System.Drawing.Size(1091, 368);
            this.tabPageExpressionText.TabIndex = 3;
            this.tabPageExpressionText.Text = "Editor";
            this.tabPageExpressionText.UseVisualStyleBackColor = true;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Cursor = global::System.Windows.Forms.Cursors.IBeam;
            this.richTextBox1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.richTextBox1.Location = new global::System.Drawing.Point(0, 0);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.richTextBox1.Size = new global::System.Drawing.Size(1091, 368);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            // 
            // tabPageXmlValue
            // 
            this.tabPageXmlValue.Controls.Add(this.xmlNotepadPanelControl1);
            this.tabPageXmlValue.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.tabPageXmlValue.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageXmlValue.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.tabPageXmlValue.Location = new global::System.Drawing.Point(4, 22);
            this.tabPageXmlValue.Name = "tabPageXmlValue";
            this.tabPageXmlValue.Padding = new global::System.Windows.Forms.Padding(3);
            this.tabPageXmlValue.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.tabPageXmlValue.Size = new global::System.Drawing.Size(1091, 368);
            this.tabPageXmlValue.TabIndex = 1;
            this.tabPageXmlValue.Text = "Editor";
            this.tabPageXmlValue.UseVisualStyleBackColor = true;
            // 
            // xmlNotepadPanelControl1
            // 
            this.xmlNotepadPanelControl1.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.xmlNotepadPanelControl1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.xmlNotepadPanelControl1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xmlNotepadPanelControl1.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.xmlNotepadPanelControl1.Location = new global::System.Drawing.Point(3, 3);
            this.xmlNotepadPanelControl1.Name = "xmlNotepadPanelControl1";
            this.xmlNotepadPanelControl1.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.xmlNotepadPanelControl1.Size = new global::System.Drawing.Size(1085, 362);
            this.xmlNotepadPanelControl1.TabIndex = 0;
            // 
            // tabPageXamlValue
            // 
            this.tabPageXamlValue.Controls.Add(this.workflowDesignerUserControl1);
            this.tabPageXamlValue.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.tabPageXamlValue.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageXamlValue.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.tabPageXamlValue.Location = new global::System.Drawing.Point(4, 22);
            this.tabPageXamlValue.Name = "tabPageXamlValue";
            this.tabPageXamlValue.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.tabPageXamlValue.Size = new global::System.Drawing.Size(1091, 368);
            this.tabPageXamlValue.TabIndex = 2;
            this.tabPageXamlValue.Text = "Editor";
            this.tabPageXamlValue.UseVisualStyleBackColor = true;
            // 
            // workflowDesignerUserControl1
            // 
            this.workflowDesignerUserControl1.AllowDrop = true;
            this.workflowDesignerUserControl1.AutoValidate = global::System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.workflowDesignerUserControl1.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.workflowDesignerUserControl1.DesignerReadOnly = false;
            this.workflowDesignerUserControl1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.workflowDesignerUserControl1.FactoryContextItem = null;
            this.workflowDesignerUserControl1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.workflowDesignerUserControl1.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.workflowDesignerUserControl1.Location = new global::System.Drawing.Point(0, 0);
            this.workflowDesignerUserControl1.Name = "workflowDesignerUserControl1";
            this.workflowDesignerUserControl1.ReferencedAssemblies = null;
            this.workflowDesignerUserControl1.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.workflowDesignerUserControl1.Size = new global::System.Drawing.Size(1091, 368);
            this.workflowDesignerUserControl1.TabIndex = 0;
            this.workflowDesignerUserControl1.Xaml = resources.GetString("workflowDesignerUserControl1.Xaml");
            // 
            // tabPageRouter
            // 
            this.tabPageRouter.Controls.Add(this.routingTableUserControl1);
            this.tabPageRouter.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.tabPageRouter.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPageRouter.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.tabPageRouter.Location = new global::System.Drawing.Point(4, 22);
            this.tabPageRouter.Name = "tabPageRouter";
            this.tabPageRouter.Padding = new global::System.Windows.Forms.Padding(3);
            this.tabPageRouter.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.tabPageRouter.Size = new global::System.Drawing.Size(1091, 368);
            this.tabPageRouter.TabIndex = 4;
            this.tabPageRouter.Text = "Editor";
            this.tabPageRouter.UseVisualStyleBackColor = true;
            // 
            // routingTableUserControl1
            // 
            this.routingTableUserControl1.AutoValidate = global::System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.routingTableUserControl1.BackColor = global::System.Drawing.Color.AliceBlue;
            this.routingTableUserControl1.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.routingTableUserControl1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.routingTableUserControl1.EnableFinish = false;
            this.routingTableUserControl1.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.routingTableUserControl1.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.routingTableUserControl1.Location = new global::System.Drawing.Point(3, 3);
            this.routingTableUserControl1.Name = "routingTableUserControl1";
            this.routingTableUserControl1.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.routingTableUserControl1.Size = new global::System.Drawing.Size(1085, 362);
            this.routingTableUserControl1.TabIndex = 0;
            // 
            // VariablesPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.Controls.Add(this.tabControl1);
            this.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
            this.Name = "VariablesPanel";
            this.RightToLeft = global::System.Windows.Forms.RightToLeft.No;
            this.Size = new global::System.Drawing.Size(1099, 394);
            this.tabControl1.ResumeLayout(false);
            this.tabPageVariables.ResumeLayout(false);
            this.tabPageExpressionText.ResumeLayout(false);
            this.tabPageXmlValue.ResumeLayout(false);
            this.tabPageXamlValue.ResumeLayout(false);
            this.tabPageRouter.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageVariables;
        private ManageableServicesConsole.UserControls.VariablesUserControl variablesUserControl1;
        private System.Windows.Forms.TabPage tabPageExpressionText;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.TabPage tabPageXmlValue;
        private ManageableServicesConsole.UserControls.XmlNotepadPanelControl xmlNotepadPanelControl1;
        private System.Windows.Forms.TabPage tabPageXamlValue;
        private ManageableServicesConsole.UserControls.WorkflowDesignerUserControl workflowDesignerUserControl1;
        private System.Windows.Forms.TabPage tabPageRouter;
        private ManageableServicesConsole.UserControls.RoutingTableMetadataUserControl routingTableUserControl1;
    }
}
