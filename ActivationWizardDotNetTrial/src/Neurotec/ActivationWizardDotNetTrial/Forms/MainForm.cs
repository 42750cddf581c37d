/*
 * Runs the trial activation window. It loads settings and proxy values from pgd.conf, makes sure
 * trial products are chosen, and keeps a status panel of the installed activation services up to
 * date. A BackgroundWorker refreshes that panel every 20 seconds and writes to the form only
 * through Invoke. Before modal dialogs and before closing, the worker is cancelled and awaited
 * under a busy dialog. Start, stop and reinstall requests go through TogglePg, which then
 * refreshes the panel with a second work method run by BusyForm. Proxy values live in the
 * ProjectSettings singleton and are written back to pgd.conf once the form has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNet.Misc.Entities;
using Neurotec.Gui;
using Neurotec.LicenseCommon;
using static Neurotec.LicenseCommon.WindowsServices;

namespace Neurotec.ActivationWizardDotNetTrial.Forms
{
    /// <summary>
    /// Main window. The button image index, the status panel and the ProjectSettings singleton
    /// together hold the state that every handler below reads and writes.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Container for the image list and tooltip; Dispose releases it.
        /// </summary>
        private IContainer components;
        private MenuStrip mainMenu;
        private ToolStripMenuItem diagnosticsToolStripMenuItem;
        private ToolStripMenuItem generateDiagnosticsInformationToolStripMenuItem;
        private ToolStripMenuItem tsmSettings;
        private ToolStripMenuItem proxyForActivationToolStripMenuItem;
        private ImageList imageList;
        private ToolTip toolTip;
        private TableLayoutPanel tlPanel;
        private StatusStrip menuStatus;
        private ToolStripStatusLabel tslblStatus;
        private ToolStripProgressBar tsProgressBar;
        private GroupBox groupBox;
        private RichTextBox tbPgsInfo;
        private Button btnStartStop;
        private PictureBox pbPgIsRunning;
        private Label lblPgIsRunning;
        /// <summary>
        /// Loops until cancelled, so RunWorkerAsync may only be called while it is idle; Resume and
        /// Suspend below check IsBusy for that reason.
        /// </summary>
        private BackgroundWorker bwTrialUpdater;
        private ToolStripMenuItem trialProductsToolStripMenuItem;
        /// <summary>
        /// Shows the trial and IP text built by the refresh loop, or the error message if building
        /// it failed.
        /// </summary>
        private NLabel nLabel;

        /// <summary>
        /// Being sealed, no derived form can override it, so the assignment in the constructor runs
        /// only this forwarding code.
        /// </summary>
        public sealed override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        public MainForm()
        {
            InitializeComponent();
            // Replaces the designer's fixed caption with the running application's name.
            Text = Utilities.GetCurrentApplicationName();
        }

        private void btnStartStop_Click(object sender, EventArgs e)
        {
            // Image 0 is set only when a service was reported running, so a click on a running
            // service stops it, and otherwise installs and starts one.
            bool enabled = (btnStartStop.ImageIndex == 0);
            try
            {
                // Disabled for the duration of TogglePg so a second click cannot start another
                // toggle; finally re-enables it even if TogglePg throws.
                btnStartStop.Enabled = false;
                TogglePg(!enabled);
            }
            finally
            {
                btnStartStop.Enabled = true;
            }
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // A load failure is only reported; startup goes on with whatever values the
                // singleton already has.
                Singleton<ProjectSettings>.Instance.Load();
            }
            catch (Exception exception)
            {
                Utilities.ShowError(string.Format("Failed to load the settings. Reason: {0}", exception.Message));
            }
            CheckDirectories();
            // Runs after Load, so proxy values found in pgd.conf override the ones just loaded.
            ReadPgdConf(ProjectSettings.LOCATION_PGD);
            // With no products chosen yet, the user must pick some. Accepting stops every service,
            // then reinstalls a single one so it starts with the new choice.
            if (Singleton<ProjectSettings>.Instance.Products.Length == 0)
            {
                ProductSelectionForm productSelectionForm = new ProductSelectionForm();
                if (productSelectionForm.ShowDialog() != DialogResult.Cancel)
                {
                    TogglePg(false);
                    TogglePg(true);
                }
                else
                {
                    Utilities.ShowError("No products selected. Please retry ActivationWizard.");
                    Close();
                    // A closed form cannot be shown again.
                    return;
                }
            }
            Show();
        }

        /// <summary>
        /// Runs once the window is visible, so the question below appears over the main form.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            bool isRunning;
            string data = Diagnostics.GetRunningPgsInfo(out isRunning);
            // Escape turns the trial description into a literal pattern; zero matches means no
            // running service reports itself as the trial one.
            Regex trialRegEx = new Regex(Regex.Escape(ProjectSettings.DESCRIPTION_PG_TRIAL));
            MatchCollection trialMatches = trialRegEx.Matches(data);
            if (trialMatches.Count == 0)
            {
                if (isRunning)
                {
                    // Asked only when some service runs but none is the trial one. Answering yes
                    // lets TogglePg(true) remove the others and install the trial service.
                    if (Utilities.ShowQuestion(string.Format("{0} found that non trial SDK Activation Service is being run.{1}" +
                                                             "In order to use the trial, you must run Trial Activation Service." +
                                                             "{2}Install the Trial Activation Service?", Utilities.GetCurrentApplicationName(),
                                                             Environment.NewLine, Environment.NewLine)))
                    {
                        TogglePg(true);
                    }
                }
            }
            // Starts the refresh loop only here, after any reinstall above has finished.
            bwTrialUpdater.RunWorkerAsync();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Runs after the form has closed, so the file is written with the final proxy
            // settings. A failure is only logged, because there is no window left to report it in.
            base.OnFormClosed(e);
            try
            {
                WritePgdConf();
            }
            catch (Exception ex)
            {
                Utilities.WriteToLog("Failed to save pgd.conf. Reason: {0}", ex.Message);
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancels and waits for the refresh loop before the form goes away, so the worker no
            // longer calls Invoke on a closing form.
            SuspendBackgroundRefreshing();
        }

        private void proxyForActivationToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // The dialog starts with the current singleton values, so pressing OK without edits
            // keeps them.
            ConnectionSettingsForm connectionSettingsForm = new ConnectionSettingsForm
            {
                ProxyEnabled = Singleton<ProjectSettings>.Instance.UseProxy,
                ProxyAddress = Singleton<ProjectSettings>.Instance.ProxyAddress,
                ProxyUsername = Singleton<ProjectSettings>.Instance.ProxyUsername,
                ProxyPort = Singleton<ProjectSettings>.Instance.ProxyPort,
                ProxyPassword = Singleton<ProjectSettings>.Instance.ProxyPassword
            };

            if (connectionSettingsForm.ShowDialog() == DialogResult.OK)
            {
                // When the proxy is turned off, only the flag is saved and the old address, user,
                // password and port stay in the singleton. WritePgdConf then leaves them out of
                // the file.
                Singleton<ProjectSettings>.Instance.UseProxy = connectionSettingsForm.ProxyEnabled;
                if (Singleton<ProjectSettings>.Instance.UseProxy)
                {
                    Singleton<ProjectSettings>.Instance.ProxyAddress = connectionSettingsForm.ProxyAddress;
                    Singleton<ProjectSettings>.Instance.ProxyUsername = connectionSettingsForm.ProxyUsername;
                    Singleton<ProjectSettings>.Instance.ProxyPassword = connectionSettingsForm.ProxyPassword;
                    Singleton<ProjectSettings>.Instance.ProxyPort = connectionSettingsForm.ProxyPort;
                }
                // The new values reach pgd.conf only when this form closes, and the service picks
                // them up after a restart.
                Utilities.ShowInformation("In order to apply the changes, please restart the Briradex service!");
            }
        }
        private void generateDiagnosticsInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (DiagnosticsForm diagnosticsForm = new DiagnosticsForm())
            {
                // The loop is paused while the modal dialog is open; finally resumes it even if
                // the dialog throws.
                SuspendBackgroundRefreshing();
                try
                {
                    diagnosticsForm.ShowDialog();
                }
                finally
                {
                    ResumeBackgroundRefreshing();
                }
            }
        }
        
        private void trialProductsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Same flow as the first-run product choice in MainForm_Load: cancel changes nothing,
            // accept stops and reinstalls the service.
            if (new ProductSelectionForm().ShowDialog() == DialogResult.Cancel)
                return;
            TogglePg(false);
            TogglePg(true);
        }
        private void bwTrialUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each pass refreshes the service panel and the trial text, then counts down. Every UI
            // write goes through an Invoke helper, because this runs on a worker thread.
            while (!bwTrialUpdater.CancellationPending)
            {
                UpdateStatusMessage("Refreshing ... ");
                bool isPgRunning;
                string pgsInfo = Diagnostics.GetRunningPgsInfo(out isPgRunning);
                UpdatePgsInfo(pgsInfo, isPgRunning);
                // A failure while fetching trial or IP data is shown in the trial label instead of
                // ending the loop.
                try
                {
                    // trial through proxy information
                    string trialTimeThroughProxy = Diagnostics.GetTrialTimeThroughProxyInformation();
                    string trialInformation = string.Format("Trial Information:\n\n{0}\n\nIP Address:\n\n{1}", trialTimeThroughProxy, Diagnostics.GetIpInformation());
                    UpdateTrialInformation(trialInformation);
                }
                catch (Exception exception)
                {
                    UpdateTrialInformation("Trial Information:\n\n" + exception.Message);
                }
                // Cancellation is checked once a second. Example: a cancel at 7 seconds left
                // breaks the countdown after the current sleep, the while condition is then false,
                // and the worker ends within about one second.
                for (int i = 20; i > 0; i--)
                {
                    if (bwTrialUpdater.CancellationPending)
                    {
                        break;
                    }
                    UpdateStatusMessage(string.Format("Refreshing in {0} seconds", i));
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }
        /// <summary>
        /// Work method handed to BusyForm by TogglePg. After a short pause, it waits for each
        /// service to reach paused, running or stopped before reading the status, so the panel does
        /// not show a pending state.
        /// </summary>
        private void bwPgUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Threading.Thread.Sleep(500);
            NProtectionGovernor[] pgs = NProtectionGovernor.QueryExisting();
            if (pgs.Length != 0)
            {
                foreach (NProtectionGovernor pg in pgs)
                {
                    ServiceStatus status;
                    // Polls with no delay until the status is one of the three settled values; any
                    // other value keeps the loop going.
                    do
                    {
                        status = pg.GetStatus();
                    }
                    while (status != ServiceStatus.ServicePaused && status != ServiceStatus.ServiceRunning
                        && status != ServiceStatus.ServiceStopped);
                }
            }
            bool isPgRunning;
            string pgsInfo = Diagnostics.GetRunningPgsInfo(out isPgRunning);
            UpdatePgsInfo(pgsInfo, isPgRunning);
        }

        /// <summary>
        /// Parses simple key = value lines into proxy settings. A missing file leaves the settings
        /// as they are.
        /// </summary>
        private static void ReadPgdConf(string path)
        {
            if (!System.IO.File.Exists(path))
                return;

            Dictionary<string, string> args = new Dictionary<string, string>();

            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(path))
            {
                while (!streamReader.EndOfStream)
                {
                    string line = streamReader.ReadLine();
                    if (line == null) break;

                    // Discard comments
                    int comment = line.IndexOf('#');
                    if (comment >= 0)
                    {
                        line = line.Remove(comment, line.Length - comment);
                    }
                    if (line.IndexOf('=') < 0)
                    {
                        continue;
                    }
                    // Keys and values are trimmed, so "TrialProxyPort = 8080 " yields key
                    // TrialProxyPort and value 8080. A key seen twice keeps its last value, and
                    // LicenseFile is never stored.
                    string[] nameValue = line.Split('=');

                    if (!nameValue[0].Trim().Equals("LicenseFile"))
                        args[nameValue[0].Trim()] = nameValue[1].Trim();
                }
            }
            try
            {
                // Any one of the four proxy keys turns the proxy on, even if the others are
                // absent.
                if (args.ContainsKey("TrialProxyServer"))
                {
                    Singleton<ProjectSettings>.Instance.ProxyAddress = args["TrialProxyServer"];
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }
                if (args.ContainsKey("TrialProxyUsername"))
                {
                    Singleton<ProjectSettings>.Instance.ProxyUsername = args["TrialProxyUsername"];
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }
                if (args.ContainsKey("TrialProxyPassword"))
                {
                    Singleton<ProjectSettings>.Instance.ProxyPassword = args["TrialProxyPassword"];
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }
                int port;
                // The port is taken only if it parses as an integer above zero; "0" or "abc" leave
                // the stored port and the flag unchanged.
                if (args.ContainsKey("TrialProxyPort")
                    && (int.TryParse(args["TrialProxyPort"], out port)) && (port > 0))
                {
                    Singleton<ProjectSettings>.Instance.ProxyPort = port;
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }
            }
            catch
            {
                // Any failure while applying the values switches the proxy off instead of leaving
                // it half set.
                Singleton<ProjectSettings>.Instance.UseProxy = false;
            }
        }
        /// <summary>
        /// Overwrites pgd.conf with only the lines below, using the same keys ReadPgdConf reads, so
        /// a saved file reads back to the same proxy values. Keys not written here do not survive a
        /// save.
        /// </summary>
        private static void WritePgdConf()
        {
            try
            {
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(ProjectSettings.LOCATION_PGD))
                {
                    sw.WriteLine("Mode = server");
                    // With the proxy off, the file holds just the mode line. Empty strings and
                    // non-positive ports are left out even when the proxy is on.
                    if (Singleton<ProjectSettings>.Instance.UseProxy)
                    {
                        if (Singleton<ProjectSettings>.Instance.ProxyAddress != string.Empty)
                        {
                            sw.WriteLine("TrialProxyServer = {0}", Singleton<ProjectSettings>.Instance.ProxyAddress);
                        }
                        if (Singleton<ProjectSettings>.Instance.ProxyPort > 0)
                        {
                            sw.WriteLine("TrialProxyPort = {0}", Singleton<ProjectSettings>.Instance.ProxyPort);
                        }
                        if (Singleton<ProjectSettings>.Instance.ProxyUsername != string.Empty)
                        {
                            sw.WriteLine("TrialProxyUsername = {0}", Singleton<ProjectSettings>.Instance.ProxyUsername);
                        }
                        if (Singleton<ProjectSettings>.Instance.ProxyPassword != string.Empty)
                        {
                            sw.WriteLine("TrialProxyPassword = {0}", Singleton<ProjectSettings>.Instance.ProxyPassword);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Rewraps any write or open failure with a message; OnFormClosed logs it.
                throw new Exception(string.Format("Failed to write pgd configuration! Reason: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Seeds ProductSettings.ProductFolders only when the list is empty, so folders saved in
        /// earlier runs are left alone.
        /// </summary>
        private static void CheckDirectories()
        {
            var applicationDirectory = Utilities.GetCurrentApplicationLocation();
            try
            {
                // Two levels up from the application folder. Example: for A\B\C, product is A.
                var product = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(applicationDirectory));
                var folders = Singleton<ProjectSettings>.Instance.ProductFolders;
                if (folders.Count == 0)
                {
                  if (!folders.Contains(product))
                  {
                    folders.Add(product);
                  }
                  // Three more levels up from product. Each of its subfolders is then probed for
                  // Bin plus the x64 and x86 prefixes.
                  var userFolder = System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName(product)));
                  if (userFolder != null)
                  {
                    foreach (var subDir in System.IO.Directory.GetDirectories(userFolder))
                    {
                      foreach (var platform in new[] { ProjectSettings.LOCATION_PATH_PREFIX_X64, ProjectSettings.LOCATION_PATH_PREFIX_X86 })
                      {
                        // Directory.GetDirectories returns paths that already include userFolder.
                        // When such a path is rooted, Path.Combine keeps just it, so prod is
                        // subDir\Bin\platform.
                        var prod = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(userFolder, subDir), @"Bin"), platform);
                        // Only folders that exist and are not yet listed are added, so the same
                        // path is never stored twice.
                        if (System.IO.Directory.Exists(prod) && !folders.Contains(prod))
                        {
                          folders.Add(prod);
                        }
                      }
                    }
                  }
                }
            }
            catch (Exception ex)
            {
                // Search errors, such as an unreadable folder, are logged and leave whatever was
                // added so far.
                Utilities.WriteToLog("Failed to search for Briradex products. Reason: {0}", ex);
            }
        }

        /// <summary>
        /// false stops every existing service. true stops and removes them all, then creates and
        /// starts a single "Briradex" service from pg.exe next to this application. Either way, the
        /// status panel is refreshed afterwards under a busy dialog.
        /// </summary>
        private void TogglePg(bool enabled)
        {
            NProtectionGovernor[] pgs = NProtectionGovernor.QueryExisting();
            if (!enabled)
            {
                try
                {
                    // An exception from one Stop ends the loop, so the services after it are not
                    // stopped; one error message covers the whole loop.
                    foreach (NProtectionGovernor pg in pgs)
                    {
                        pg.Stop();
                    }
                }
                catch (Exception exception)
                {
                    Utilities.ShowError(string.Format("Failed to stop Briradex activation service.{0}" +
                        "Details: {1}.", Environment.NewLine, exception.Message));
                }
            }
            else
            {
                try
                {
                    // Every existing service is stopped and removed before the new one is created.
                    // A failure at any step skips the remaining steps, including the start.
                    if (pgs != null && pgs.Length > 0)
                    {
                        foreach (NProtectionGovernor pg in pgs)
                        {
                            pg.Stop();
                            pg.Remove();
                        }
                    }
                    NProtectionGovernor npg = NProtectionGovernor.Create(ProjectSettings.N_SERVICE_NAME, System.IO.Path.Combine(
                        Utilities.GetCurrentApplicationLocation(), ProjectSettings.LOCATION_PG
                    ));
                    // The service is created from pg.exe in the application's own folder, with the
                    // fixed service name from ProjectSettings.
                    npg.Start();
                }
                catch (Exception exception)
                {
                    Utilities.ShowError(string.Format("Failed to install Briradex activation service.{0}" +
                        "Details: {1}.", Environment.NewLine, exception.Message));
                }
            }
            // Runs whether or not the steps above failed, so the panel always shows the resulting
            // state.
            BusyForm.RunLongTask("Updating activation service information...",
                                    bwPgUpdater_DoWork);
        }
        /// <summary>
        /// Runs on the UI thread through Invoke. Until the worker has ended it pumps pending
        /// messages, which lets the worker's own Invoke calls finish so it can see the cancel
        /// request.
        /// </summary>
        private void DoSuspendBackgroundRefreshing(object sender, DoWorkEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new DoWorkEventHandler(DoSuspendBackgroundRefreshing), new object[] { sender, e });
                return;
            }
            // Application.DoEvents keeps the UI thread handling messages while this loop waits.
            while (bwTrialUpdater.IsBusy)
            {
                Application.DoEvents();
            }
        }
        /// <summary>
        /// Returns at once when the loop is idle. Otherwise it requests cancellation, which needs
        /// WorkerSupportsCancellation, and blocks under a busy dialog until the worker ends.
        /// </summary>
        private void SuspendBackgroundRefreshing()
        {
            if (bwTrialUpdater.IsBusy)
            {
                bwTrialUpdater.CancelAsync();
                BusyForm.RunLongTask("Working ...", DoSuspendBackgroundRefreshing);
            }
            // Set after the wait, so a late countdown message from the worker cannot overwrite it.
            UpdateStatusMessage("Ready");
        }
        private void ResumeBackgroundRefreshing()
        {
            // RunWorkerAsync throws while the worker is busy, so a running loop is left as it is.
            if (bwTrialUpdater.IsBusy)
                return;

            bwTrialUpdater.RunWorkerAsync();
            UpdateStatusMessage("Refreshing ... ");
        }
        private void UpdateTrialInformation(string msg)
        {
            if (InvokeRequired)
            {
                // Reuses the status-message delegate because both methods take one string.
                Invoke(new UpdateStatusMessageHandler(UpdateTrialInformation), new object[] { msg });
                return;
            }
            nLabel.Text = msg;
        }
        private void UpdateStatusMessage(string msg)
        {
            if (InvokeRequired)
            {
                Invoke(new UpdateStatusMessageHandler(UpdateStatusMessage), new object[] { msg });
                return;
            }

            tslblStatus.Text = msg;
        }
        private delegate void UpdateStatusMessageHandler(string msg);
        private delegate void UpdatePgsInfoHandler(string msg, bool isPgRunning);
        /// <summary>
        /// Rebuilds the status panel on the UI thread, and sets the button image that
        /// btnStartStop_Click later reads.
        /// </summary>
        private void UpdatePgsInfo(string pgsInfo, bool isPgRunning)
        {
            if (InvokeRequired)
            {
                Invoke(new UpdatePgsInfoHandler(UpdatePgsInfo), new object[] { pgsInfo, isPgRunning });
                return;
            }


            // The text is replaced first; DoBold then styles the known phrases wherever they
            // appear in the new text.
            tbPgsInfo.Clear();
            if (!isPgRunning)
            {
                tbPgsInfo.Text = string.Format("Running activation services:{0}No activation services are running!{1}",
                    Environment.NewLine, Environment.NewLine);
            }
            else
            {
                tbPgsInfo.Text = pgsInfo;
                Diagnostics.DoBold(tbPgsInfo, @"Configuration file (pgd.conf):", System.Drawing.Color.Black);
                Diagnostics.DoBold(tbPgsInfo, @"Activation service log file (pgd.log):", System.Drawing.Color.Black);
                Diagnostics.DoBold(tbPgsInfo, @"Error retrieving data.", System.Drawing.Color.Red);
                Diagnostics.DoBold(tbPgsInfo, @"Briradex Activation Service (PC)", System.Drawing.Color.Red);
                Diagnostics.DoBold(tbPgsInfo, @"Briradex Activation Service (OLD)", System.Drawing.Color.Red);
                Diagnostics.DoBold(tbPgsInfo, @"Briradex Activation Service (Trial)", System.Drawing.Color.Green);
                Diagnostics.DoBold(tbPgsInfo, @"PG started.", System.Drawing.Color.Green);
                Diagnostics.DoBold(tbPgsInfo, @"PG stopped", System.Drawing.Color.Green);
                Diagnostics.DoBold(tbPgsInfo, @"pgd.log file not found!", System.Drawing.Color.Red);
            }

            // These two headings are styled in both branches, since either one may be present.
            Diagnostics.DoBold(tbPgsInfo, "Running activation services:", System.Drawing.Color.Black);
            Diagnostics.DoBold(tbPgsInfo, "No activation services are running!", System.Drawing.Color.Red);    
            

            if (isPgRunning)
            {
                lblPgIsRunning.ForeColor = System.Drawing.Color.Black;
                lblPgIsRunning.Text = "Running";
                // Image 0 ("Stop.png") marks a running service; image 1 ("Run.png") marks a
                // stopped one.
                btnStartStop.ImageIndex = 0;
                toolTip.SetToolTip(btnStartStop, "Stop the running activation service.");
                pbPgIsRunning.Image = Properties.Resources.Ok16;
            }
            else
            {
                lblPgIsRunning.ForeColor = System.Drawing.Color.Red;
                lblPgIsRunning.Text = "Not running!";
                btnStartStop.ImageIndex = 1;
                toolTip.SetToolTip(btnStartStop, "Start the activation service.");
                pbPgIsRunning.Image = Properties.Resources.Bad16;
            }
        }

        /// <summary>
        /// Releases the image list and tooltip held by components, then the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The button starts on image 1 with a red "Not running!" label until
        /// the first refresh. The worker has cancellation enabled here, which CancelAsync needs,
        /// but MainForm_Shown is what starts it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            mainMenu = new MenuStrip();
            diagnosticsToolStripMenuItem = new ToolStripMenuItem();
            generateDiagnosticsInformationToolStripMenuItem = new ToolStripMenuItem();
            tsmSettings = new ToolStripMenuItem();
            trialProductsToolStripMenuItem = new ToolStripMenuItem();
            proxyForActivationToolStripMenuItem = new ToolStripMenuItem();
            imageList = new ImageList(components);
            toolTip = new ToolTip(components);
            tlPanel = new TableLayoutPanel();
            menuStatus = new StatusStrip();
            tslblStatus = new ToolStripStatusLabel();
            tsProgressBar = new ToolStripProgressBar();
            groupBox = new GroupBox();
            tbPgsInfo = new RichTextBox();
            btnStartStop = new Button();
            pbPgIsRunning = new PictureBox();
            lblPgIsRunning = new Label();
            nLabel = new NLabel();
            bwTrialUpdater = new BackgroundWorker();
            mainMenu.SuspendLayout();
            tlPanel.SuspendLayout();
            menuStatus.SuspendLayout();
            groupBox.SuspendLayout();
            ((ISupportInitialize)pbPgIsRunning).BeginInit();
            SuspendLayout();
            // 
            // mainMenu
            // 
            mainMenu.BackColor = System.Drawing.Color.White;
            mainMenu.Items.AddRange(new ToolStripItem[] { diagnosticsToolStripMenuItem, tsmSettings });
            mainMenu.Location = new System.Drawing.Point(0, 0);
            mainMenu.Name = "mainMenu";
            mainMenu.Size = new System.Drawing.Size(570, 24);
            mainMenu.TabIndex = 1;
            mainMenu.Text = "menuStrip1";
            // 
            // diagnosticsToolStripMenuItem
            // 
            diagnosticsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { generateDiagnosticsInformationToolStripMenuItem });
            diagnosticsToolStripMenuItem.Name = "diagnosticsToolStripMenuItem";
            diagnosticsToolStripMenuItem.Size = new System.Drawing.Size(80, 20);
            diagnosticsToolStripMenuItem.Text = "Diagnostics";
            // 
            // generateDiagnosticsInformationToolStripMenuItem
            // 
            generateDiagnosticsInformationToolStripMenuItem.Name = "generateDiagnosticsInformationToolStripMenuItem";
            generateDiagnosticsInformationToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.I;
            generateDiagnosticsInformationToolStripMenuItem.Size = new System.Drawing.Size(287, 22);
            generateDiagnosticsInformationToolStripMenuItem.Text = "&Generate diagnostics information";
            generateDiagnosticsInformationToolStripMenuItem.ToolTipText = "Generates diagnostic information to send to Briradex or distributors.";
            generateDiagnosticsInformationToolStripMenuItem.Click += generateDiagnosticsInformationToolStripMenuItem_Click;
            // 
            // tsmSettings
            // 
            tsmSettings.AutoToolTip = true;
            tsmSettings.DropDownItems.AddRange(new ToolStripItem[] { trialProductsToolStripMenuItem, proxyForActivationToolStripMenuItem });
            tsmSettings.Name = "tsmSettings";
            tsmSettings.Size = new System.Drawing.Size(61, 20);
            tsmSettings.Text = "&Settings";
            tsmSettings.ToolTipText = "Settings for ActivationWizardDotNetTrial";
            // 
            // trialProductsToolStripMenuItem
            // 
            trialProductsToolStripMenuItem.Name = "trialProductsToolStripMenuItem";
            trialProductsToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.T;
            trialProductsToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            trialProductsToolStripMenuItem.Text = "&Trial Products";
            trialProductsToolStripMenuItem.Click += trialProductsToolStripMenuItem_Click;
            // 
            // proxyForActivationToolStripMenuItem
            // 
            proxyForActivationToolStripMenuItem.Name = "proxyForActivationToolStripMenuItem";
            proxyForActivationToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.P;
            proxyForActivationToolStripMenuItem.Size = new System.Drawing.Size(188, 22);
            proxyForActivationToolStripMenuItem.Text = "&Proxy";
            proxyForActivationToolStripMenuItem.ToolTipText = "Specifies settings for connecting via proxy to Briradex services.";
            proxyForActivationToolStripMenuItem.Click += proxyForActivationToolStripMenuItem_Click;
            // 
            // imageList
            // 
            imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "Stop.png");
            imageList.Images.SetKeyName(1, "Run.png");
            // 
            // toolTip
            // 
            toolTip.IsBalloon = true;
            toolTip.ToolTipIcon = ToolTipIcon.Info;
            toolTip.ToolTipTitle = "Information";
            // 
            // tlPanel
            // 
            tlPanel.ColumnCount = 2;
            tlPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tlPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 232F));
            tlPanel.Controls.Add(menuStatus, 0, 1);
            tlPanel.Controls.Add(groupBox, 1, 0);
            tlPanel.Controls.Add(nLabel, 0, 0);
            tlPanel.Dock = DockStyle.Fill;
            tlPanel.Location = new System.Drawing.Point(0, 24);
            tlPanel.Name = "tlPanel";
            tlPanel.RowCount = 2;
            tlPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tlPanel.RowStyles.Add(new RowStyle());
            tlPanel.Size = new System.Drawing.Size(570, 380);
            tlPanel.TabIndex = 2;
            // 
            // menuStatus
            // 
            menuStatus.BackColor = System.Drawing.Color.White;
            tlPanel.SetColumnSpan(menuStatus, 2);
            menuStatus.Items.AddRange(new ToolStripItem[] { tslblStatus, tsProgressBar });
            menuStatus.Location = new System.Drawing.Point(0, 358);
            menuStatus.Name = "menuStatus";
            menuStatus.Size = new System.Drawing.Size(570, 22);
            menuStatus.TabIndex = 4;
            menuStatus.Text = "statusStrip1";
            // 
            // tslblStatus
            // 
            tslblStatus.AutoSize = false;
            tslblStatus.Name = "tslblStatus";
            tslblStatus.Size = new System.Drawing.Size(300, 17);
            tslblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            tslblStatus.ToolTipText = "Shows the current status of the ActivationWizardDotNetTrial";
            // 
            // tsProgressBar
            // 
            tsProgressBar.Name = "tsProgressBar";
            tsProgressBar.Size = new System.Drawing.Size(100, 16);
            tsProgressBar.Visible = false;
            // 
            // groupBox
            // 
            groupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox.BackColor = System.Drawing.Color.White;
            groupBox.Controls.Add(tbPgsInfo);
            groupBox.Controls.Add(btnStartStop);
            groupBox.Controls.Add(pbPgIsRunning);
            groupBox.Controls.Add(lblPgIsRunning);
            groupBox.Location = new System.Drawing.Point(341, 3);
            groupBox.Name = "groupBox";
            groupBox.Size = new System.Drawing.Size(226, 352);
            groupBox.TabIndex = 3;
            groupBox.TabStop = false;
            groupBox.Text = "Briradex activation service status";
            // 
            // tbPgsInfo
            // 
            tbPgsInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbPgsInfo.Location = new System.Drawing.Point(6, 50);
            tbPgsInfo.Name = "tbPgsInfo";
            tbPgsInfo.Size = new System.Drawing.Size(214, 296);
            tbPgsInfo.TabIndex = 5;
            tbPgsInfo.Text = "";
            // 
            // btnStartStop
            // 
            btnStartStop.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnStartStop.ImageIndex = 1;
            btnStartStop.ImageList = imageList;
            btnStartStop.Location = new System.Drawing.Point(185, 17);
            btnStartStop.Name = "btnStartStop";
            btnStartStop.Size = new System.Drawing.Size(35, 27);
            btnStartStop.TabIndex = 4;
            btnStartStop.UseVisualStyleBackColor = true;
            btnStartStop.Click += btnStartStop_Click;
            // 
            // pbPgIsRunning
            // 
            pbPgIsRunning.Location = new System.Drawing.Point(6, 17);
            pbPgIsRunning.Name = "pbPgIsRunning";
            pbPgIsRunning.Size = new System.Drawing.Size(28, 27);
            pbPgIsRunning.SizeMode = PictureBoxSizeMode.CenterImage;
            pbPgIsRunning.TabIndex = 2;
            pbPgIsRunning.TabStop = false;
            // 
            // lblPgIsRunning
            // 
            lblPgIsRunning.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblPgIsRunning.AutoSize = true;
            lblPgIsRunning.Font = new System.Drawing.Font("Mangal", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
            lblPgIsRunning.ForeColor = System.Drawing.Color.Red;
            lblPgIsRunning.Location = new System.Drawing.Point(40, 21);
            lblPgIsRunning.Name = "lblPgIsRunning";
            lblPgIsRunning.Size = new System.Drawing.Size(95, 16);
            lblPgIsRunning.TabIndex = 1;
            lblPgIsRunning.Text = "Not running!";
            lblPgIsRunning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nLabel
            // 
            nLabel.BackgroundOpacitImage = Properties.Resources.Briradex;
            nLabel.BorderStyle = BorderStyle.Fixed3D;
            nLabel.Dock = DockStyle.Fill;
            nLabel.Location = new System.Drawing.Point(3, 3);
            nLabel.Name = "nLabel";
            nLabel.Size = new System.Drawing.Size(332, 352);
            nLabel.TabIndex = 5;
            nLabel.Text = "";
            // 
            // bwTrialUpdater
            // 
            bwTrialUpdater.WorkerSupportsCancellation = true;
            bwTrialUpdater.DoWork += bwTrialUpdater_DoWork;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.White;
            ClientSize = new System.Drawing.Size(570, 404);
            Controls.Add(tlPanel);
            Controls.Add(mainMenu);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MinimumSize = new System.Drawing.Size(370, 180);
            Name = "MainForm";
            Text = "ActivationWizardDotNetTrial";
            Load += MainForm_Load;
            Shown += MainForm_Shown;
            FormClosing += MainForm_FormClosing;
            mainMenu.ResumeLayout(false);
            mainMenu.PerformLayout();
            tlPanel.ResumeLayout(false);
            tlPanel.PerformLayout();
            menuStatus.ResumeLayout(false);
            menuStatus.PerformLayout();
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            ((ISupportInitialize)pbPgIsRunning).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
