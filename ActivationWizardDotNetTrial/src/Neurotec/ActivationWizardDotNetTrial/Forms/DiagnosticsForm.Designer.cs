namespace Neurotec.ActivationWizardDotNetTrial.Forms
{
    partial class DiagnosticsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsForm));
            this.label2 = new System.Windows.Forms.Label();
            this.btnSaveCompInfToClipbrd = new System.Windows.Forms.Button();
            this.btnSaveCompInfToFile = new System.Windows.Forms.Button();
            this.gbUp = new System.Windows.Forms.GroupBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.cbFolders = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gpDown = new System.Windows.Forms.GroupBox();
            this.btnGenerate = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.rtbCompInf = new System.Windows.Forms.RichTextBox();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnClose = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.gbUp.SuspendLayout();
            this.gpDown.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(6, 61);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(490, 35);
            this.label2.TabIndex = 10;
            this.label2.Text = "Please send the following information to Briradex or your distributor if you are having problems with SDK:";
            // 
            // btnSaveCompInfToClipbrd
            // 
            this.btnSaveCompInfToClipbrd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveCompInfToClipbrd.Location = new System.Drawing.Point(367, 281);
            this.btnSaveCompInfToClipbrd.Name = "btnSaveCompInfToClipbrd";
            this.btnSaveCompInfToClipbrd.Size = new System.Drawing.Size(129, 23);
            this.btnSaveCompInfToClipbrd.TabIndex = 8;
            this.btnSaveCompInfToClipbrd.Text = "Copy text to clipboard";
            this.toolTip.SetToolTip(this.btnSaveCompInfToClipbrd, "Copies diagnostics text to clipboard.");
            this.btnSaveCompInfToClipbrd.UseVisualStyleBackColor = true;
            this.btnSaveCompInfToClipbrd.Click += new System.EventHandler(this.btnCopyToClipboard_Click);
            // 
            // btnSaveCompInfToFile
            // 
            this.btnSaveCompInfToFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveCompInfToFile.Location = new System.Drawing.Point(263, 281);
            this.btnSaveCompInfToFile.Name = "btnSaveCompInfToFile";
            this.btnSaveCompInfToFile.Size = new System.Drawing.Size(98, 23);
            this.btnSaveCompInfToFile.TabIndex = 7;
            this.btnSaveCompInfToFile.Text = "Save text to file...";
            this.toolTip.SetToolTip(this.btnSaveCompInfToFile, "Save diagnostic text to file.");
            this.btnSaveCompInfToFile.UseVisualStyleBackColor = true;
            this.btnSaveCompInfToFile.Click += new System.EventHandler(this.btnSaveToFile_Click);
            // 
            // gbUp
            // 
            this.gbUp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gbUp.Controls.Add(this.btnRemove);
            this.gbUp.Controls.Add(this.btnAdd);
            this.gbUp.Controls.Add(this.cbFolders);
            this.gbUp.Controls.Add(this.label1);
            this.gbUp.Location = new System.Drawing.Point(12, 12);
            this.gbUp.Name = "gbUp";
            this.gbUp.Size = new System.Drawing.Size(504, 83);
            this.gbUp.TabIndex = 12;
            this.gbUp.TabStop = false;
            this.gbUp.Text = "Product folders";
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Image = global::Neurotec.ActivationWizardDotNetTrial.Properties.Resources.Remove;
            this.btnRemove.Location = new System.Drawing.Point(472, 48);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(24, 23);
            this.btnRemove.TabIndex = 16;
            this.toolTip.SetToolTip(this.btnRemove, "Remove selected folder.");
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAdd
            // 
            this.btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAdd.Image = global::Neurotec.ActivationWizardDotNetTrial.Properties.Resources.Add;
            this.btnAdd.Location = new System.Drawing.Point(447, 48);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(24, 23);
            this.btnAdd.TabIndex = 15;
            this.toolTip.SetToolTip(this.btnAdd, "Add folder.");
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // cbFolders
            // 
            this.cbFolders.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbFolders.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFolders.FormattingEnabled = true;
            this.cbFolders.Location = new System.Drawing.Point(9, 50);
            this.cbFolders.Name = "cbFolders";
            this.cbFolders.Size = new System.Drawing.Size(432, 21);
            this.cbFolders.TabIndex = 14;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(6, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(485, 31);
            this.label1.TabIndex = 13;
            this.label1.Text = "In order for ActivationWizardDotNetTrial to check whether installed products are activated successfully, please add folders with Briradex products to the list:";
            // 
            // gpDown
            // 
            this.gpDown.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.gpDown.BackColor = System.Drawing.Color.Transparent;
            this.gpDown.Controls.Add(this.btnGenerate);
            this.gpDown.Controls.Add(this.label3);
            this.gpDown.Controls.Add(this.rtbCompInf);
            this.gpDown.Controls.Add(this.btnSaveCompInfToFile);
            this.gpDown.Controls.Add(this.btnSaveCompInfToClipbrd);
            this.gpDown.Controls.Add(this.label2);
            this.gpDown.Location = new System.Drawing.Point(12, 98);
            this.gpDown.Name = "gpDown";
            this.gpDown.Size = new System.Drawing.Size(504, 313);
            this.gpDown.TabIndex = 13;
            this.gpDown.TabStop = false;
            this.gpDown.Text = "Diagnostics";
            // 
            // btnGenerate
            // 
            this.btnGenerate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGenerate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnGenerate.Location = new System.Drawing.Point(381, 19);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new System.Drawing.Size(115, 29);
            this.btnGenerate.TabIndex = 0;
            this.btnGenerate.Text = "Generate";
            this.toolTip.SetToolTip(this.btnGenerate, "Generates diagnostics information.");
            this.btnGenerate.UseVisualStyleBackColor = true;
            this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Location = new System.Drawing.Point(6, 19);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(369, 29);
            this.label3.TabIndex = 12;
            this.label3.Text = "In order to generate the diagnostics information, please press \"Generate\" button:";
            // 
            // rtbCompInf
            // 
            this.rtbCompInf.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbCompInf.ContextMenuStrip = this.contextMenu;
            this.rtbCompInf.Location = new System.Drawing.Point(9, 99);
            this.rtbCompInf.Name = "rtbCompInf";
            this.rtbCompInf.ReadOnly = true;
            this.rtbCompInf.Size = new System.Drawing.Size(487, 176);
            this.rtbCompInf.TabIndex = 11;
            this.rtbCompInf.Text = "";
            this.rtbCompInf.WordWrap = false;
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(150, 26);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(149, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.btnClose.Location = new System.Drawing.Point(441, 417);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 14;
            this.btnClose.Text = "Close";
            this.toolTip.SetToolTip(this.btnClose, "Closes this form.");
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            this.toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip.ToolTipTitle = "Information";
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.Description = "Please select folder where Briradex product is installed...";
            this.folderBrowserDialog.ShowNewFolderButton = false;
            // 
            // DiagnosticsForm
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(528, 449);
            this.Controls.Add(this.gpDown);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.gbUp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(536, 475);
            this.Name = "DiagnosticsForm";
            this.ShowInTaskbar = false;
            this.Text = "Diagnostics";
            this.gbUp.ResumeLayout(false);
            this.gpDown.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnSaveCompInfToClipbrd;
        private System.Windows.Forms.Button btnSaveCompInfToFile;
        private System.Windows.Forms.GroupBox gbUp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gpDown;
        private System.Windows.Forms.RichTextBox rtbCompInf;
        private System.Windows.Forms.Button btnGenerate;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ComboBox cbFolders;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
    }
}
