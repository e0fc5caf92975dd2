namespace WcfClient1
{
    partial class Form1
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.richTextBoxRequest = new System.Windows.Forms.RichTextBox();
            this.richTextBoxStatus = new System.Windows.Forms.RichTextBox();
            this.comboBoxAddressInvoke = new System.Windows.Forms.ComboBox();
            this.labelAddress = new System.Windows.Forms.Label();
            this.buttonInvoke = new System.Windows.Forms.Button();
            this.comboBoxAddressFire = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonFire = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(-1, 1);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.richTextBoxRequest);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.richTextBoxStatus);
            this.splitContainer1.Size = new System.Drawing.Size(635, 435);
            this.splitContainer1.SplitterDistance = 165;
            this.splitContainer1.TabIndex = 0;
            // 
            // richTextBoxRequest
            // 
            this.richTextBoxRequest.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBoxRequest.EnableAutoDragDrop = true;
            this.richTextBoxRequest.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxRequest.Name = "richTextBoxRequest";
            this.richTextBoxRequest.Size = new System.Drawing.Size(635, 165);
            this.richTextBoxRequest.TabIndex = 0;
            this.richTextBoxRequest.Text = resources.GetString("richTextBoxRequest.Text");
            this.richTextBoxRequest.WordWrap = false;
            // 
            // richTextBoxStatus
            // 
            this.richTextBoxStatus.BackColor = System.Drawing.Color.WhiteSmoke;
            this.richTextBoxStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBoxStatus.EnableAutoDragDrop = true;
            this.richTextBoxStatus.Location = new System.Drawing.Point(0, 0);
            this.richTextBoxStatus.Name = "richTextBoxStatus";
            this.richTextBoxStatus.ReadOnly = true;
            this.richTextBoxStatus.Size = new System.Drawing.Size(635, 266);
            this.richTextBoxStatus.TabIndex = 0;
            this.richTextBoxStatus.Text = "";
            this.richTextBoxStatus.WordWrap = false;
            // 
            // comboBoxAddressInvoke
            // 
            this.comboBoxAddressInvoke.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAddressInvoke.FormattingEnabled = true;
            this.comboBoxAddressInvoke.Items.AddRange(new object[] {
            "net.wf://folder?xaml=Test.ByPass",
            "net.wf://folder?xaml=Test.ZipCodeByPass",
            "",
            "",
            "// via Router - folder",
            "http://localhost:33975/workflow.svc/Folder?xaml=Test.ByPass",
            "http://localhost:33975/workflow.svc/Folder?xaml=Test.ZipCodeByPass",
            "",
            "",
            "----<  Repository - Database  >-----------------------",
            "",
            "net.wf://repository?xaml=Test.ByPass",
            "net.wf://repository?xaml=Test.ZipCodeByPass",
            "",
            "",
            "// via Router -  repository",
            "http://localhost:33975/workflow.svc?xaml=Test.ByPass",
            "http://localhost:33975/workflow.svc?xaml=Test.ZipCodeByPass",
            "",
            "",
            "",
            "// test - direct call web service ",
            "http://ws.cdyne.com/WeatherWS/Weather.asmx"});
            this.comboBoxAddressInvoke.Location = new System.Drawing.Point(67, 475);
            this.comboBoxAddressInvoke.Name = "comboBoxAddressInvoke";
            this.comboBoxAddressInvoke.Size = new System.Drawing.Size(474, 21);
            this.comboBoxAddressInvoke.TabIndex = 1;
            // 
            // labelAddress
            // 
            this.labelAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelAddress.AutoSize = true;
            this.labelAddress.Location = new System.Drawing.Point(13, 478);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(48, 13);
            this.labelAddress.TabIndex = 2;
            this.labelAddress.Text = "Address:";
            // 
            // buttonInvoke
            // 
            this.buttonInvoke.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonInvoke.Location = new System.Drawing.Point(547, 475);
            this.buttonInvoke.Name = "buttonInvoke";
            this.buttonInvoke.Size = new System.Drawing.Size(75, 23);
            this.buttonInvoke.TabIndex = 3;
            this.buttonInvoke.Text = "Invoke";
            this.buttonInvoke.UseVisualStyleBackColor = true;
            this.buttonInvoke.Click += new System.EventHandler(this.buttonInvoke_Click);
            // 
            // comboBoxAddressFire
            // 
            this.comboBoxAddressFire.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAddressFire.FormattingEnabled = true;
            this.comboBoxAddressFire.Items.AddRange(new object[] {
            "net.wf://folder?xaml=Test.gaga",
            "net.wf://folder/abc?xaml=Test.AddHeader",
            "net.wf://folder?xaml=Test.ByPass",
            "net.wf://folder?xaml=Test.TxQueue",
            "",
            "// via Router - folder",
            "http://localhost:33975/workflow.svc/FireFolder?xaml=Test.gaga",
            "http://localhost:33975/workflow.svc/FireFolder?xaml=Test.AddHeader",
            "http://localhost:33975/workflow.svc/FireFolder?xaml=Test.ByPass",
            "http://localhost:33975/workflow.svc/FireFolder?xaml=Test.TxQueue",
            "",
            "",
            "----<  Repository - Database  >-----------------------",
            "",
            "net.wf://repository?xaml=Test.gaga",
            "net.wf://repository/abc?xaml=Test.AddHeader",
            "net.wf://repository/Fire?xaml=Test.TxQueue",
            "",
            "// via Router - repository",
            "http://localhost:33975/workflow.svc/Fire?xaml=Test.gaga",
            "http://localhost:33975/workflow.svc/Fire?xaml=Test.AddHeader",
            "http://localhost:33975/workflow.svc/Fire?xaml=Test.TxQueue"});
            this.comboBoxAddressFire.Location = new System.Drawing.Point(67, 448);
            this.comboBoxAddressFire.Name = "comboBoxAddressFire";
            this.comboBoxAddressFire.Size = new System.Drawing.Size(474, 21);
            this.comboBoxAddressFire.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 451);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Address:";
            // 
            // buttonFire
            // 
            this.buttonFire.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonFire.Location = new System.Drawing.Point(547, 448);
            this.buttonFire.Name = "buttonFire";
            this.buttonFire.Size = new System.Drawing.Size(75, 23);
            this.buttonFire.TabIndex = 3;
            this.buttonFire.Text = "Fire";
            this.buttonFire.UseVisualStyleBackColor = true;
            this.buttonFire.Click += new System.EventHandler(this.buttonFire_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 504);
            this.Controls.Add(this.buttonFire);
            this.Controls.Add(this.buttonInvoke);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.comboBoxAddressFire);
            this.Controls.Add(this.comboBoxAddressInvoke);
            this.Controls.Add(this.splitContainer1);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WcfClient Tester";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.RichTextBox richTextBoxRequest;
        private System.Windows.Forms.RichTextBox richTextBoxStatus;
        private System.Windows.Forms.ComboBox comboBoxAddressInvoke;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Button buttonInvoke;
        private System.Windows.Forms.ComboBox comboBoxAddressFire;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonFire;
    }
}
