/*
 * Shows which licensing services are running and the trial details, and lets the user stop the
 * activation service, or reinstall and start it. On load it reads the saved settings and pgd.conf,
 * adds product folders, and asks for products if none are saved. On shown it may offer to install
 * the trial service, then starts bwTrialUpdater, which refreshes the panels every 20 seconds from
 * a worker thread through the Invoke-marshalled Update methods. Service changes go through
 * togglePg, which ends by refreshing the status panel under a busy form. Modal dialogs and closing
 * first cancel the worker and wait for it to finish, and the proxy settings held in the
 * ProjectSettings singleton are written to pgd.conf once the form has closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

using Neurotec.ActivationWizardDotNetTrial.Forms;
using Neurotec.Gui;
using Neurotec.LicenseCommon;

namespace Neurotec.ActivationWizardDotNetTrial
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Signature used to marshal the single-string update methods onto the UI thread, shared by
        /// UpdateStatusMessage and UpdateTrialInformation.
        /// </summary>
        private delegate void UpdateStatusMessageHandler(String msg);
        /// <summary>
        /// Signature used to marshal UpdatePgsInfo calls from worker threads onto the UI thread.
        /// </summary>
        private delegate void UpdatePgsInfoHandler(String msg, bool isPgRunning);

        public MainForm()
        {
            InitializeComponent();
            // Replaces the fixed caption set by InitializeComponent with the name returned at run
            // time.
            Text = Utilities.GetCurrentApplicationName();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // A failed load is reported but does not stop startup, so the later steps run on
            // whatever the settings object holds.
            try
            {
                Singleton<ProjectSettings>.Instance.Load();
            }
            catch (Exception ex)
            {
                Utilities.ShowError("Failed to load the settings. Reason: " + ex.Message);
            }

            try
            {
                // Failures while scanning folders are ignored; the folder list just stays as
                // loaded.
                CheckDirectories();
            }
            catch { }

            // Relative path, so the file is looked up in the process's current directory, which is
            // also where WritePgdConf writes it. Proxy values found there override the ones just
            // loaded from settings.
            ReadPgdConf("pgd.conf");

            // With no products saved, the user must pick some before the service is reinstalled;
            // cancelling ends the application.
            if (Singleton<ProjectSettings>.Instance.Products.Length == 0)
            {
                var form = new ProductSelectionForm();
                if (form.ShowDialog() != System.Windows.Forms.DialogResult.Cancel)
                {
                    // Stopping first and then reinstalling makes the service restart with the new
                    // product selection.
                    togglePg(false);
                    togglePg(true);
                }
                else
                {
                    Utilities.ShowError("No products selected. Please retry ActivationWizard.");
                    this.Close();
                }
            }

            this.Show();
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            bool isPgRunning;
            var runningPgsInfo = Diagnostics.GetRunningPgsInfo(out isPgRunning);

            // The escaped pattern matches the service name literally, so this works as a plain
            // substring search on the report text.
            var pgNameRegex = new Regex(Regex.Escape("Briradex Activation Service (Trial)"));
            var pgMatch = pgNameRegex.Matches(runningPgsInfo);
            if (pgMatch.Count == 0)
            {
                // Asks only when some other licensing service is running; when none runs at all,
                // nothing is offered.
                if (isPgRunning && (Utilities.ShowQuestion(String.Format(
                        "{0} found that standard PC protection type Licensing Service is being run.{1}" +
                        "In order to use the trial, you must run the Trial Licensing Service.{2}" +
                        "Install the Trial Licensing Service?", Utilities.GetCurrentApplicationName(),
                        Environment.NewLine, Environment.NewLine))))
                {
                    togglePg(true);
                }
            }

            // Starts the periodic refresh only after the window is visible and any reinstall above
            // has finished.
            bwTrialUpdater.RunWorkerAsync();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            try
            {
                // Runs after the close has completed, so the proxy settings are saved on every
                // exit path; write errors are dropped silently.
                WritePgdConf();
            }
            catch { } // ignore errors
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // FormClosing fires before OnFormClosed, so the worker is stopped before the form's
            // controls are disposed; otherwise its Invoke calls would target a dead form.
            SuspendBackgroundRefreshing();
        }

        private void proxyForActivationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var cs = new ConnectionSettingsForm();

            // Prefills the dialog from the current settings so that OK without changes keeps them.
            cs.ProxyEnabled = Singleton<ProjectSettings>.Instance.UseProxy;
            cs.ProxyAddress = Singleton<ProjectSettings>.Instance.ProxyAddress;
            cs.ProxyUsername = Singleton<ProjectSettings>.Instance.ProxyUsername;
            cs.ProxyPort = Singleton<ProjectSettings>.Instance.ProxyPort;
            cs.ProxyPassword = Singleton<ProjectSettings>.Instance.ProxyPassword;

            if (cs.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Singleton<ProjectSettings>.Instance.UseProxy = cs.ProxyEnabled;

                // When the proxy is turned off, the old address and credentials stay in settings,
                // but WritePgdConf skips them because it checks UseProxy.
                if (Singleton<ProjectSettings>.Instance.UseProxy)
                {
                    Singleton<ProjectSettings>.Instance.ProxyAddress = cs.ProxyAddress;
                    Singleton<ProjectSettings>.Instance.ProxyUsername = cs.ProxyUsername;
                    Singleton<ProjectSettings>.Instance.ProxyPassword = cs.ProxyPassword;
                    Singleton<ProjectSettings>.Instance.ProxyPort = cs.ProxyPort;
                }

                // The new values only reach pgd.conf when the form closes, and the running service
                // reads them only after a restart.
                Utilities.ShowInformation("In order to apply the changes, please restart the Briradex service!");
            }
        }

        private void generateDiagnosticsInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var diag = new DiagnosticsForm())
            {
                // The worker is stopped while the dialog is open; the finally block restarts it
                // even if the dialog throws.
                SuspendBackgroundRefreshing();
                try
                {
                    diag.ShowDialog();
                }
                finally
                {
                    ResumeBackgroundRefreshing();
                }
            }
        }

        private void trialProductsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var psfrm = new ProductSelectionForm();
            // Cancel leaves the service as it is; any other result stops it and reinstalls it.
            if (psfrm.ShowDialog() == DialogResult.Cancel)
                return;

            togglePg(false);
            togglePg(true);
        }

        /// <summary>
        /// Runs on the worker thread, so every UI change goes through the Update methods, which
        /// call Invoke and block until the UI thread has applied them.
        /// </summary>
        private void bwTrialUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!bwTrialUpdater.CancellationPending)
            {
                UpdateStatusMessage("Refreshing ... ");
                bool isPgRunning;
                var runningPgsInfo = Diagnostics.GetRunningPgsInfo(out isPgRunning);
                UpdatePgsInfo(runningPgsInfo, isPgRunning);
                // A failed trial or IP lookup puts the error message in the trial panel instead of
                // ending the loop.
                try
                {
                    string trialTimeThroughProxyInformation = Diagnostics.GetTrialTimeThroughProxyInformation();
                    string ipInformation = Diagnostics.GetIpInformation();
                    UpdateTrialInformation(String.Format("Trial Information:\n\n{0}\n\nIP Address:\n\n{1}", trialTimeThroughProxyInformation, ipInformation));
                }
                catch (Exception ex)
                {
                    UpdateTrialInformation("Trial Information:\n\n" + ex.Message);
                }
                
                // A 20 second countdown in one-second steps, so a cancel request is noticed within
                // about one second rather than after the full wait.
                for (int i = 20; i > 0; i--)
                {
                    if (bwTrialUpdater.CancellationPending) break;

                    UpdateStatusMessage(String.Format("Refreshing in {0} seconds", i));
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Run through BusyForm after a service change: it waits until the service settles as
        /// paused, running or stopped, then refreshes the status panel.
        /// </summary>
        private void bwPgUpdater_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Gives the service manager a moment to register the start or stop before its
                // status is polled.
                Thread.Sleep(500);
                WindowsServices.ServiceStatus status;
                do
                {
                    // Polls back to back with no pause between queries. If a query throws, for
                    // example when the service is absent, the wait ends and the panel is still
                    // refreshed below.
                    status = WindowsServices.QueryServiceStatus("Briradex");
                }
                while (status != WindowsServices.ServiceStatus.ServicePaused &&
                       status != WindowsServices.ServiceStatus.ServiceRunning &&
                       status != WindowsServices.ServiceStatus.ServiceStopped);
            }
            catch
            {
            }

            bool isPgRunning;
            var runningPgsInfo = Diagnostics.GetRunningPgsInfo(out isPgRunning);
            UpdatePgsInfo(runningPgsInfo, isPgRunning);
        }

        /// <summary>
        /// Parses name = value lines, skipping text after '#', and copies any trial proxy keys into
        /// settings. Each key found also turns the proxy on. A missing file changes nothing.
        /// </summary>
        private static void ReadPgdConf(String path)
        {
            Dictionary<String, String> opts = new Dictionary<String, String>();
            if (!File.Exists(path))
                return;

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(path);
                while (!sr.EndOfStream)
                {
                    String line = sr.ReadLine();

                    int comIndex = line.IndexOf('#');
                    if (comIndex >= 0)
                        line = line.Remove(comIndex, line.Length - comIndex);

                    if (line.IndexOf('=') >= 0)
                    {
                        // Splits on every '=', so the value is only the text between the first and
                        // second '='. A line without a value part is skipped by the catch below.
                        String[] vals = line.Split('=');
                        try
                        {
                            // The LicenseFile entry is never stored. A repeated key keeps its last
                            // value.
                            if (!vals[0].Trim().Equals("LicenseFile"))
                                opts[vals[0].Trim()] = vals[1].Trim();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (sr != null)
                    sr.Dispose();
            }

            try
            {
                if (opts.ContainsKey("TrialProxyServer"))
                {
                    Singleton<ProjectSettings>.Instance.ProxyAddress = opts["TrialProxyServer"];
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }

                if (opts.ContainsKey("TrialProxyUsername"))
                {
                    Singleton<ProjectSettings>.Instance.ProxyUsername = opts["TrialProxyUsername"];
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }

                if (opts.ContainsKey("TrialProxyPassword"))
                {
                    Singleton<ProjectSettings>.Instance.ProxyPassword = opts["TrialProxyPassword"];
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }

                Int32 trialProxyPort;
                // A non-numeric, zero or negative port is ignored, and in that case it does not
                // turn the proxy on.
                if (opts.ContainsKey("TrialProxyPort") && Int32.TryParse(opts["TrialProxyPort"], out trialProxyPort) && trialProxyPort > 0)
                {
                    Singleton<ProjectSettings>.Instance.ProxyPort = trialProxyPort;
                    Singleton<ProjectSettings>.Instance.UseProxy = true;
                }
            }
            catch
            {
                // Any failure while applying the values switches the proxy off, even if some
                // values were already copied.
                Singleton<ProjectSettings>.Instance.UseProxy = false;
            }
        }

        /// <summary>
        /// Overwrites pgd.conf in the current directory with the server mode line and, when the
        /// proxy is on, each proxy value that is set. Empty strings and a zero port are left out.
        /// </summary>
        private static void WritePgdConf()
        {
            try
            {
                using (StreamWriter file = new StreamWriter("pgd.conf"))
                {
                    file.WriteLine("Mode = server");
                    if (Singleton<ProjectSettings>.Instance.UseProxy)
                    {
                        if (Singleton<ProjectSettings>.Instance.ProxyAddress != String.Empty)
                            file.WriteLine("TrialProxyServer = {0}", Singleton<ProjectSettings>.Instance.ProxyAddress);
                        if (Singleton<ProjectSettings>.Instance.ProxyPort > 0)
                            file.WriteLine("TrialProxyPort = {0}", Singleton<ProjectSettings>.Instance.ProxyPort);
                        if (Singleton<ProjectSettings>.Instance.ProxyUsername != String.Empty)
                            file.WriteLine("TrialProxyUsername = {0}", Singleton<ProjectSettings>.Instance.ProxyUsername);
                        if (Singleton<ProjectSettings>.Instance.ProxyPassword != String.Empty)
                            file.WriteLine("TrialProxyPassword = {0}", Singleton<ProjectSettings>.Instance.ProxyPassword);
                    }
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Failed to read file. Details: {0}.", e.Message));
            }
        }

        /// <summary>
        /// Adds the folder two levels above the application location to ProductFolders, then every
        /// existing bin\Win64_x64 or bin\Win32_x86 under each subfolder three levels above that.
        /// </summary>
        private static void CheckDirectories()
        {
            String location = Utilities.GetCurrentApplicationLocation();

            // add product directory (if found)
            try
            {
                // For a location C:\a\b\c\d\e\bin\Win64_x64, productDir is C:\a\b\c\d\e and
                // baseDir below is C:\a\b. A folder C:\a\b\x\bin\Win32_x86 would then be added if
                // it exists.
                String productDir = Path.GetDirectoryName(Path.GetDirectoryName(location));
                // The Contains checks keep the list free of duplicates across repeated starts,
                // because the folders are added to the loaded settings.
                if (!Singleton<ProjectSettings>.Instance.ProductFolders.Contains(productDir))
                    Singleton<ProjectSettings>.Instance.ProductFolders.Add(productDir);

                String baseDir = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(productDir)));
                
                String[] platforms = new String[]{ "Win64_x64", "Win32_x86" };
                foreach (var dir in Directory.GetDirectories(baseDir))
                {
                    foreach (var platform in platforms)
                    {
                        // GetDirectories returns full paths, and Path.Combine returns its second
                        // argument when that is rooted, so the first Combine yields dir itself.
                        String binDir = Path.Combine(Path.Combine(Path.Combine(baseDir, dir), "bin"), platform);
                        if (Directory.Exists(binDir) && !Singleton<ProjectSettings>.Instance.ProductFolders.Contains(binDir))
                            Singleton<ProjectSettings>.Instance.ProductFolders.Add(binDir);
                    }
                }
            }
            catch {} // ignore errors
        }

        /// <summary>
        /// Callback for BusyForm.RunLongTask; it re-enters on the UI thread when called from
        /// elsewhere.
        /// </summary>
        private void DoSuspendBackgroundRefreshing(object sender, DoWorkEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new DoWorkEventHandler(DoSuspendBackgroundRefreshing), new object[] { sender, e });
                return;
            }

            // Pumps the message loop until the worker has finished, so the worker's Invoke
            // calls back to the UI thread can complete.
            while (bwTrialUpdater.IsBusy)
                Application.DoEvents();
        }

        /// <summary>
        /// CancelAsync needs WorkerSupportsCancellation, which the designer sets. The worker is
        /// then waited for under a busy form until its loop sees the request.
        /// </summary>
        private void SuspendBackgroundRefreshing()
        {
            if (bwTrialUpdater.IsBusy)
            {
                bwTrialUpdater.CancelAsync();
                BusyForm.RunLongTask("Working ...", DoSuspendBackgroundRefreshing);
            }
            // Shown even when no worker was running.
            UpdateStatusMessage("Ready");
        }

        private void ResumeBackgroundRefreshing()
        {
            // RunWorkerAsync throws while the worker is still busy, so a second start is skipped.
            if (bwTrialUpdater.IsBusy) return;

            bwTrialUpdater.RunWorkerAsync();
            UpdateStatusMessage("Refreshing ... ");
        }

        private void UpdateTrialInformation(String msg)
        {
            if (InvokeRequired)
            {
                // Reuses the string delegate, since the signature is the same.
                Invoke(new UpdateStatusMessageHandler(UpdateTrialInformation), new object[] { msg });
                return;
            }
            nLabel.Text = msg;
        }

        private void UpdateStatusMessage(String msg)
        {
            if (InvokeRequired)
            {
                Invoke(new UpdateStatusMessageHandler(UpdateStatusMessage), new object[] { msg });
                return;
            }
            tslblStatus.Text = msg;
        }

        private void UpdatePgsInfo(String pgsInfo, bool isPgRunning)
        {
            if (InvokeRequired)
            {
                Invoke(new UpdatePgsInfoHandler(UpdatePgsInfo), new object[] { pgsInfo, isPgRunning });
                return;
            }

            // The text is rebuilt from scratch, then known phrases in it are bolded and coloured
            // by Diagnostics.DoBold.
            tbPgsInfo.Clear();
            if (!isPgRunning)
            {
                tbPgsInfo.Text = String.Format("Running licensing services:{0}No licensing services are running!{1}", Environment.NewLine, Environment.NewLine);
            }
            else
            {
                tbPgsInfo.Text = pgsInfo;
                Diagnostics.DoBold(tbPgsInfo, "Configuration file (pgd.conf):", Color.Black);
                Diagnostics.DoBold(tbPgsInfo, "Licensing service log file (pgd.log):", Color.Black);
                Diagnostics.DoBold(tbPgsInfo, "Error retrieving data.", Color.Red);
                Diagnostics.DoBold(tbPgsInfo, "Briradex Activation Service (PC)", Color.Red);
                Diagnostics.DoBold(tbPgsInfo, "Briradex Activation Service (OLD)", Color.Red);
                Diagnostics.DoBold(tbPgsInfo, "Briradex Activation Service (Trial)", Color.Green);
                Diagnostics.DoBold(tbPgsInfo, "PG started.", Color.Green);
                Diagnostics.DoBold(tbPgsInfo, "PG stopped", Color.Green);
                Diagnostics.DoBold(tbPgsInfo, "pgd.log file not found!", Color.Red);
            }
            // These two headings are styled in both branches, since either may appear in the text.
            Diagnostics.DoBold(tbPgsInfo, "Running licensing services:", Color.Black);
            Diagnostics.DoBold(tbPgsInfo, "No licensing services are running!", Color.Red);

            if (isPgRunning)
            {
                lblPgIsRunning.ForeColor = Color.Black;
                lblPgIsRunning.Text = "Running";
                // Index 0 is the Stop.png image. btnStartStop_Click reads this index as the
                // running state, so it must stay in step with isPgRunning.
                btnStartStop.ImageIndex = 0;
                toolTip.SetToolTip(btnStartStop, "Stop the running licensing service.");
                pbPgIsRunning.Image = Properties.Resources.Ok16;
            }
            else
            {
                lblPgIsRunning.ForeColor = Color.Red;
                lblPgIsRunning.Text = "Not running!";
                btnStartStop.ImageIndex = 1;
                toolTip.SetToolTip(btnStartStop, "Start the licensing service.");
                pbPgIsRunning.Image = Properties.Resources.Bad16;
            }
        }

        /// <summary>
        /// Does nothing if the service is not installed; otherwise it requests a stop and checks
        /// every 500 ms until the status reads stopped.
        /// </summary>
        private static void StopService(String name)
        {
            if (!WindowsServices.IsServiceInstalled(name))
                return;

            WindowsServices.StopService(name);
            WindowsServices.ServiceStatus status;
            do
            {
                Thread.Sleep(500);
                status = WindowsServices.QueryServiceStatus(name);
            }
            while(status != WindowsServices.ServiceStatus.ServiceStopped);
        }

        /// <summary>
        /// false stops both services. true stops and removes both, then installs Briradex from pg.exe
        /// next to the application and starts it. Errors are shown to the user, not thrown. Either
        /// way the status panel is refreshed afterwards.
        /// </summary>
        private void togglePg(bool enabled)
        {
            if (!enabled)
            {
                try
                {

                    // Lorrozo is stopped first so that only Briradex can end up running.
                    if (WindowsServices.IsServiceInstalled("Lorrozo"))
                    {
                        StopService("Lorrozo");
                    }

                    if (WindowsServices.IsServiceInstalled("Briradex"))
                    {
                        StopService("Briradex");
                    }
                }
                catch (Exception x)
                {
                    Utilities.ShowError(String.Format("Failed to stop Briradex licensing service.{0}Details: {1}.", Environment.NewLine, x.Message));
                }
            }
            else
            {
                try
                {
                    // Both registrations are removed so the service is installed fresh, pointing
                    // at pg.exe in the application folder.
                    if (WindowsServices.IsServiceInstalled("Lorrozo")) 
                    {
                        StopService("Lorrozo");
                        WindowsServices.RemoveService("Lorrozo");
                    }

                    if (WindowsServices.IsServiceInstalled("Briradex"))
                    {
                        StopService("Briradex");
                        WindowsServices.RemoveService("Briradex");
                    }

                    WindowsServices.InstallService("Briradex", "Briradex activation service",
                        Path.Combine(Utilities.GetCurrentApplicationLocation(), "pg.exe"));
                    WindowsServices.StartService("Briradex");
                }
                catch (Exception x)
                {
                    Utilities.ShowError(String.Format("Failed to install Briradex licensing service.{0}Details: {1}.", Environment.NewLine, x.Message));
                }
            }

            // The refresh runs whichever branch was taken and whether or not it failed; errors
            // from the busy form itself are ignored.
            try
            {
                BusyForm.RunLongTask("Updating license manager information...", bwPgUpdater_DoWork);
            }
            catch (Exception)
            {
            }
        }

        private void btnStartStop_Click(object sender, EventArgs e)
        {
            // The button's image records the state from the last refresh: index 0 means running,
            // so the click requests the opposite.
            bool expectedPgState = btnStartStop.ImageIndex == 0; //0 -pg running 
            try
            {
                // Disabled while togglePg runs, and re-enabled in finally even if it throws.
                btnStartStop.Enabled = false;
                togglePg(!expectedPgState);
            }
            finally
            {
                btnStartStop.Enabled = true;
            }
        }
    }
}
