namespace Neurotec.ActivationWizardDotNetTrial
{
    partial class MainForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.diagnosticsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.generateDiagnosticsInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.trialProductsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.proxyForActivationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tlPanel = new System.Windows.Forms.TableLayoutPanel();
            this.menuStatus = new System.Windows.Forms.StatusStrip();
            this.tslblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.tbPgsInfo = new System.Windows.Forms.RichTextBox();
            this.btnStartStop = new System.Windows.Forms.Button();
            this.pbPgIsRunning = new System.Windows.Forms.PictureBox();
            this.lblPgIsRunning = new System.Windows.Forms.Label();
            this.nLabel = new Neurotec.Gui.NLabel();
            this.bwTrialUpdater = new System.ComponentModel.BackgroundWorker();
            this.mainMenu.SuspendLayout();
            this.tlPanel.SuspendLayout();
            this.menuStatus.SuspendLayout();
            this.groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPgIsRunning)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.BackColor = System.Drawing.Color.White;
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.diagnosticsToolStripMenuItem,
            this.tsmSettings});
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(570, 24);
            this.mainMenu.TabIndex = 1;
            this.mainMenu.Text = "menuStrip1";
            // 
            // diagnosticsToolStripMenuItem
            // 
            this.diagnosticsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.generateDiagnosticsInformationToolStripMenuItem});
            this.diagnosticsToolStripMenuItem.Name = "diagnosticsToolStripMenuItem";
            this.diagnosticsToolStripMenuItem.Size = new System.Drawing.Size(80, 20);
            this.diagnosticsToolStripMenuItem.Text = "Diagnostics";
            // 
            // generateDiagnosticsInformationToolStripMenuItem
            // 
            this.generateDiagnosticsInformationToolStripMenuItem.Name = "generateDiagnosticsInformationToolStripMenuItem";
            this.generateDiagnosticsInformationToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.I | System.Windows.Forms.Keys.Control)));
            this.generateDiagnosticsInformationToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            this.generateDiagnosticsInformationToolStripMenuItem.Text = "&Generate diagnostics information";
            this.generateDiagnosticsInformationToolStripMenuItem.ToolTipText = "Generates diagnostic information to send to Briradex or distributors.";
            this.generateDiagnosticsInformationToolStripMenuItem.Click += new System.EventHandler(this.generateDiagnosticsInformationToolStripMenuItem_Click);
            // 
            // tsmSettings
            // 
            this.tsmSettings.AutoToolTip = true;
            this.tsmSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trialProductsToolStripMenuItem,
            this.proxyForActivationToolStripMenuItem});
            this.tsmSettings.Name = "tsmSettings";
            this.tsmSettings.Size = new System.Drawing.Size(61, 20);
            this.tsmSettings.Text = "&Settings";
            this.tsmSettings.ToolTipText = "Settings for ActivationWizardDotNetTrial";
            // 
            // trialProductsToolStripMenuItem
            // 
            this.trialProductsToolStripMenuItem.Name = "trialProductsToolStripMenuItem";
            this.trialProductsToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.T | System.Windows.Forms.Keys.Control)));
            this.trialProductsToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.trialProductsToolStripMenuItem.Text = "&Trial Products";
            this.trialProductsToolStripMenuItem.Click += new System.EventHandler(this.trialProductsToolStripMenuItem_Click);
            // 
            // proxyForActivationToolStripMenuItem
            // 
            this.proxyForActivationToolStripMenuItem.Name = "proxyForActivationToolStripMenuItem";
            this.proxyForActivationToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.P | System.Windows.Forms.Keys.Control)));
            this.proxyForActivationToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            this.proxyForActivationToolStripMenuItem.Text = "&Proxy";
            this.proxyForActivationToolStripMenuItem.ToolTipText = "Specifies settings for connecting via proxy to Briradex services.";
            this.proxyForActivationToolStripMenuItem.Click += new System.EventHandler(this.proxyForActivationToolStripMenuItem_Click);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "Stop.png");
            this.imageList.Images.SetKeyName(1, "Run.png");
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            this.toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTip.ToolTipTitle = "Information";
            // 
            // tlPanel
            // 
            this.tlPanel.ColumnCount = 2;
            this.tlPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 232F));
            this.tlPanel.Controls.Add(this.menuStatus, 0, 1);
            this.tlPanel.Controls.Add(this.groupBox, 1, 0);
            this.tlPanel.Controls.Add(this.nLabel, 0, 0);
            this.tlPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlPanel.Location = new System.Drawing.Point(0, 24);
            this.tlPanel.Name = "tlPanel";
            this.tlPanel.RowCount = 2;
            this.tlPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());

            this.tlPanel.Size = new System.Drawing.Size(570, 380);
            this.tlPanel.TabIndex = 2;
            // 
            // menuStatus
            // 
            this.menuStatus.BackColor = System.Drawing.Color.White;
            this.tlPanel.SetColumnSpan(this.menuStatus, 2);
            this.menuStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslblStatus,
            this.tsProgressBar});
            this.menuStatus.Location = new System.Drawing.Point(0, 358);
            this.menuStatus.Name = "menuStatus";
            this.menuStatus.Size = new System.Drawing.Size(570, 22);
            this.menuStatus.TabIndex = 4;
            this.menuStatus.Text = "statusStrip1";
            // 
            // tslblStatus
            // 
            this.tslblStatus.AutoSize = false;
            this.tslblStatus.Name = "tslblStatus";
            this.tslblStatus.Size = new System.Drawing.Size(300, 17);
            this.tslblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tslblStatus.ToolTipText = "Shows the current status of the ActivationWizardDotNetTrial";
            // 
            // tsProgressBar
            // 
            this.tsProgressBar.Name = "tsProgressBar";
            this.tsProgressBar.Size = new System.Drawing.Size(100, 16);
            this.tsProgressBar.Visible = false;
            // 
            // groupBox
            // 
            this.groupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox.BackColor = System.Drawing.Color.White;
            this.groupBox.Controls.Add(this.tbPgsInfo);
            this.groupBox.Controls.Add(this.btnStartStop);
            this.groupBox.Controls.Add(this.pbPgIsRunning);
            this.groupBox.Controls.Add(this.lblPgIsRunning);
            this.groupBox.Location = new System.Drawing.Point(341, 3);
            this.groupBox.Name = "groupBox";
            this.groupBox.Size = new System.Drawing.Size(226, 352);
            this.groupBox.TabIndex = 3;
            this.groupBox.TabStop = false;
            this.groupBox.Text = "Briradex activation service status";
            // 
            // tbPgsInfo
            // 
            this.tbPgsInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbPgsInfo.Location = new System.Drawing.Point(6, 50);
            this.tbPgsInfo.Name = "tbPgsInfo";
            this.tbPgsInfo.Size = new System.Drawing.Size(214, 296);
            this.tbPgsInfo.TabIndex = 5;
            this.tbPgsInfo.Text = "";
            // 
            // btnStartStop
            // 
            this.btnStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStartStop.ImageIndex = 1;
            this.btnStartStop.ImageList = this.imageList;
            this.btnStartStop.Location = new System.Drawing.Point(185, 17);
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.Size = new System.Drawing.Size(35, 27);
            this.btnStartStop.TabIndex = 4;
            this.btnStartStop.UseVisualStyleBackColor = true;
            this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
            // 
            // pbPgIsRunning
            // 
            this.pbPgIsRunning.Location = new System.Drawing.Point(6, 17);
            this.pbPgIsRunning.Name = "pbPgIsRunning";
            this.pbPgIsRunning.Size = new System.Drawing.Size(28, 27);
            this.pbPgIsRunning.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbPgIsRunning.TabIndex = 2;
            this.pbPgIsRunning.TabStop = false;
            // 
            // lblPgIsRunning
            // 
            this.lblPgIsRunning.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPgIsRunning.AutoSize = true;
            this.lblPgIsRunning.Font = new System.Drawing.Font("Mangal", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblPgIsRunning.ForeColor = System.Drawing.Color.Red;
            this.lblPgIsRunning.Location = new System.Drawing.Point(40, 21);
            this.lblPgIsRunning.Name = "lblPgIsRunning";
            this.lblPgIsRunning.Size = new System.Drawing.Size(95, 16);
            this.lblPgIsRunning.TabIndex = 1;
            this.lblPgIsRunning.Text = "Not running!";
            this.lblPgIsRunning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nLabel
            // 
            this.nLabel.BackgroundOpacitImage = global::Neurotec.ActivationWizardDotNetTrial.Properties.Resources.Briradex;
            this.nLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.nLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nLabel.Location = new System.Drawing.Point(3, 3);
            this.nLabel.Name = "nLabel";
            this.nLabel.Size = new System.Drawing.Size(332, 352);
            this.nLabel.TabIndex = 5;
            this.nLabel.Text = "";
            // 
            // bwTrialUpdater
            // 
            this.bwTrialUpdater.WorkerSupportsCancellation = true;
            this.bwTrialUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwTrialUpdater_DoWork);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(570, 404);
            this.Controls.Add(this.tlPanel);
            this.Controls.Add(this.mainMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(370, 180);
            this.Name = "MainForm";
            this.Text = "ActivationWizardDotNetTrial";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.tlPanel.ResumeLayout(false);
            this.tlPanel.PerformLayout();
            this.menuStatus.ResumeLayout(false);
            this.menuStatus.PerformLayout();
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbPgIsRunning)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip mainMenu;
        private System.Windows.Forms.ToolStripMenuItem diagnosticsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem generateDiagnosticsInformationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem tsmSettings;
        private System.Windows.Forms.ToolStripMenuItem proxyForActivationToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TableLayoutPanel tlPanel;
        private System.Windows.Forms.StatusStrip menuStatus;
        private System.Windows.Forms.ToolStripStatusLabel tslblStatus;
        private System.Windows.Forms.ToolStripProgressBar tsProgressBar;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RichTextBox tbPgsInfo;
        private System.Windows.Forms.Button btnStartStop;
        private System.Windows.Forms.PictureBox pbPgIsRunning;
        private System.Windows.Forms.Label lblPgIsRunning;
        private System.ComponentModel.BackgroundWorker bwTrialUpdater;
        private System.Windows.Forms.ToolStripMenuItem trialProductsToolStripMenuItem;
        private Neurotec.Gui.NLabel nLabel;
    }
}
