/*
 * Shows collected diagnostics text and lets the user manage the product folder list that the
 * checks use. The combo box and Singleton<ProjectSettings>.Instance.ProductFolders are edited
 * together by index, so both lists keep the same order. Generate asks whether to check activation
 * and runs bwDiagnostics_DoWork through BusyForm.RunLongTask. That method builds one text block in
 * which each section is wrapped by EnvelopeString and guarded on its own. The button handler then
 * appends the log, normalises line breaks, fills rtbCompInf and colours marker phrases. Save and
 * copy export that text.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using Neurotec.ActivationWizardDotNetTrial.Misc.Entities;
using Neurotec.Gui;
using Neurotec.LicenseCommon;
using System.Drawing;

namespace Neurotec.ActivationWizardDotNetTrial.Forms
{
    public partial class DiagnosticsForm : Form
    {
        /// <summary>
        /// Folders are added in list order, so combo index i matches ProductFolders[i], which
        /// btnRemove_Click relies on; an empty list leaves the combo and Remove button disabled
        /// until btnAdd_Click enables them.
        /// </summary>
        public DiagnosticsForm()
        {
            InitializeComponent();
            if (Singleton<ProjectSettings>.Instance.ProductFolders.Count == 0)
            {
                cbFolders.Enabled = false;
                btnRemove.Enabled = false;
            }
            else
            {
                cbFolders.BeginUpdate();
                foreach (string folder in Singleton<ProjectSettings>.Instance.ProductFolders)
                {
                    cbFolders.Items.Add(folder);
                }
                // Count is above zero in this branch, so index 0 always exists.
                cbFolders.SelectedIndex = 0;
                cbFolders.EndUpdate();
            }
        }

        private void btnSaveToFile_Click(object sender, EventArgs e)
        {
            // The filter becomes "TXT files|*.txt|All files|*.*".
            saveFileDialog.Filter = String.Format("TXT files|{0}|All files|*.*", "*" + ".txt");
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                // This StreamWriter constructor overwrites an existing file and writes UTF-8
                // without a byte order mark.
                StreamWriter writer = new StreamWriter(saveFileDialog.FileName);
                string txt = rtbCompInf.Text;
                // Each \n becomes a Windows line break, whatever the platform's own.
                txt = txt.Replace("\n", "\r\n");
                writer.Write(txt);
                writer.Close();
                Utilities.ShowInformation("File saved. Please email this file to Briradex or your distributor.");
            }
        }

        private void CopyText()
        {
            // Clipboard.SetText throws on an empty string, so nothing is copied and no message is
            // shown before Generate has filled the box.
            if (string.IsNullOrEmpty(rtbCompInf.Text))
                return;
            Clipboard.SetText(rtbCompInf.Text.Replace("\n", Environment.NewLine));
            Utilities.ShowInformation("Text copied. Please email this text to Briradex or your distributor.");
        }

        /// <summary>
        /// The context menu item (Ctrl+C) and the button both go through CopyText, so they behave
        /// the same.
        /// </summary>
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CopyText();
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            CopyText();
        }

        /// <summary>
        /// The answer to the question becomes the task argument, and bwDiagnostics_DoWork reads it
        /// back from e.Argument as a bool; the worker's string comes back through completed.Result.
        /// </summary>
        private void btnGenerate_Click(object sender, EventArgs e)
        {
            bool checkLicense = false;
            if (Utilities.ShowQuestion(string.Format("Should {0} check product activation?", Utilities.GetCurrentApplicationName())))
            {
                checkLicense = true;
            }
            string separator = Environment.NewLine;
            try
            {
                Utilities.WriteToLog("Diagnostics generation started.");
                RunWorkerCompletedEventArgs completed = BusyForm.RunLongTask("Please wait... this operation could take up to 10 minutes..", "Generating diagnostics ...", bwDiagnostics_DoWork, true, checkLicense);
                Utilities.WriteToLog("Diagnostics was generated.");

                string results = (string)completed.Result;
                try
                {
                    // The log is read after the worker finishes and in its own try, so a log
                    // failure adds a Failed section instead of discarding the gathered results.
                    results += EnvelopeString("Log Information", string.Format("{0}{1}{0}",separator, Utilities.ReadLog()));
                }
                catch (Exception ex)
                {
                    results += EnvelopeString("Log Information", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
                }

                // Order matters: "a\r\nb\n\rc" becomes "a\nb\n\rc", then "a\nb\nc", and only then
                // is each \n widened to NewLine; widening first would leave doubled breaks.
                results = results.Replace("\r\n", "\n");
                results = results.Replace("\n\r", "\n");
                results = results.Replace("\n", Environment.NewLine);
                rtbCompInf.Text = results;

                Diagnostics.DoBold(rtbCompInf, "Failed", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "Error", Color.Red);
                Diagnostics.DoBold(rtbCompInf, " Yes", Color.Green);
                Diagnostics.DoBold(rtbCompInf, " No,", Color.Red);
                Diagnostics.DoBold(rtbCompInf, ": No", Color.Red, 1);
                Diagnostics.DoBold(rtbCompInf, " No ", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "NLibraryInfo Activated", Color.Black);
                Diagnostics.DoBold(rtbCompInf, "Visual C++ Runtime not detected!", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "No pgs are running!", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "Running activation services:", Color.Black);
                Diagnostics.DoBold(rtbCompInf, "Configuration file (pgd.conf):", Color.Black);
                Diagnostics.DoBold(rtbCompInf, "Activation service log file (pgd.log):", Color.Black);
                Diagnostics.DoBold(rtbCompInf, "No activation services are running!", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "Error retrieving data.", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "Briradex Activation Service (PC)", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "Briradex Activation Service (OLD)", Color.Red);
                Diagnostics.DoBold(rtbCompInf, "Briradex Activation Service (Trial)", Color.Green);
                Diagnostics.DoBold(rtbCompInf, "PG started.", Color.Green);
                Diagnostics.DoBold(rtbCompInf, "PG stopped", Color.Green);
                Diagnostics.DoBold(rtbCompInf, "pgd.log file not found!", Color.Red); 
            }        
            catch (Exception ex)
            {
                // Any exception from the task, the cast or the colouring ends here, and rtbCompInf
                // keeps whatever text it already had.
                Utilities.ShowError(string.Format("Failed to generate diagnostic information.{0}Reason: {1}", separator, ex.Message));
            }
        }

        /// <summary>
        /// Sections are gathered in a fixed order with progress at 0, 8, 12, 15, 20, 30, 50 and 100
        /// percent; the bw null checks let it run without a BackgroundWorker, which then only skips
        /// progress reports.
        /// </summary>
        private void bwDiagnostics_DoWork(object sender, DoWorkEventArgs e)
        {
            bool checkLicense = (bool)e.Argument;
          
            string separator = Environment.NewLine;
            string result = string.Empty;
        
            BackgroundWorker bw = sender as BackgroundWorker;
            if (bw != null)
                bw.ReportProgress(0, "Collecting general information...");
            // This must be set before the sections run, because the product registration step
            // reads Diagnostics.LicenseToObtain back as its license list.
            Diagnostics.LicenseToObtain = ProductList.GetLicenses(ProductList.GetComponents(Singleton<ProjectSettings>.Instance.Products));
            // General information
            try
            {
                // With a separator of "\r\n" the body is a blank line, the general text, a line
                // ending, "<app> location: <path>" and two line endings.
                result += EnvelopeString("General Information", string.Format("{0}{1}{0}{2} location: {3}{0}{0}", separator, Diagnostics.GetGeneralInformation(), Utilities.GetCurrentApplicationName(), Utilities.GetCurrentApplicationLocation()));
            }
            catch (Exception ex)
            {
                result += EnvelopeString("General Information", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            result += separator;

            // Running activation services
            if (bw != null)
                bw.ReportProgress(8, "Collecting pg information...");
            bool status;
            try
            {
                result += EnvelopeString("Running activation services", string.Format("{0}{1}{0}", separator, Diagnostics.GetRunningPgsInfo(out status)));
            }
            catch (Exception ex)
            {
                result += EnvelopeString("Running activation services", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            result += separator;

            // Ip info
            if (bw != null)
                bw.ReportProgress(12, "Collecting IP information...");
            try
            {
                result += EnvelopeString("Ip information", string.Format("{0}{1}{0}", separator, Diagnostics.GetIpInformation()));
            }
            catch (Exception ex)
            {
                result += EnvelopeString("Ip information", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            result += separator;

            // Firewall info
            if (bw != null)
                bw.ReportProgress(15, "Collecting firewall information...");
            try
            {
                result += EnvelopeString("Firewall information", string.Format("{0}{1}{0}", separator, Diagnostics.GetFirewallInformation()));
            }
            catch (Exception ex)
            {
                result += EnvelopeString("Firewall information", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            result += separator;

            // Runtime information
            if (bw != null)
                bw.ReportProgress(20, "Collecting runtimes information...");
            try
            {
                result += EnvelopeString("Installed runtimes", string.Format("{0}{1}{0}", separator, Diagnostics.GetInstalledRuntimesInformation()));
            }
            catch (Exception ex)
            {
                result += EnvelopeString("Installed runtimes", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            result += separator;

            // Product folders registration info
            if (bw != null)
                bw.ReportProgress(30, "Checking product registration...");
            string contentActiv = string.Empty;
            try
            {
                contentActiv += EnvelopeString("Product registration", string.Format("{0}{1}{0}", separator, Diagnostics.GetComponentInformation(Singleton<ProjectSettings>.Instance.ProductFolders.ToArray(), Diagnostics.LicenseToObtain, checkLicense)));
            }
            catch (Exception ex)
            {
                contentActiv += EnvelopeString("Product registration", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            contentActiv += separator;

            // Trial server and trial time info
            if (bw != null)
                bw.ReportProgress(50, "Generating trial information...");
            string content = string.Empty;
            try
            {
                // Each trial check has its own try, so one failing test still lets the rest run;
                // these failure lines carry only the message, with no encoded stack trace.
                string innerCont = separator;
                try
                {
                    // Only this label is followed by a separator, so the proxy test result starts
                    // on its own line while the other results follow their labels.
                    innerCont += "Proxy trial server test: " + separator + Diagnostics.TestTrialServerThroughProxy() + separator;
                }
                catch (Exception ex)
                {
                    innerCont += String.Format("Proxy trial server test: Failed (Details: {0})" + separator, ex.Message);
                }

                try
                {
                    innerCont += "Trial server test: " + Diagnostics.TestTrialServerHttp() + separator;
                }
                catch (Exception ex)
                {
                    innerCont += String.Format("Trial server test: Failed (Details: {0})" + separator, ex.Message);
                }

                try
                {
                    innerCont += "Trial server (sockets) test: " + Diagnostics.TestTrialServerSockets() + separator;
                }
                catch (Exception ex)
                {
                    innerCont += String.Format("Trial server (sockets) test: Failed (Details: {0})" + separator, ex.Message);
                }

                try
                {
                    innerCont += "Trial time left through proxy: " + Diagnostics.GetTrialTimeThroughProxyInformation() + separator;
                }
                catch (Exception ex)
                {
                    innerCont += String.Format("Trial time left through proxy: Failed (Details: {0})" + separator, ex.Message);
                }

                try
                {
                    innerCont += "Trial time left: " + Diagnostics.GetTrialTimeLeftInformation() + separator;
                }
                catch (Exception ex)
                {
                    innerCont += String.Format("Trial time left: Failed (Details: {0})" + separator, ex.Message);
                }

                content += EnvelopeString("Trial Information", innerCont);
            }
            catch (Exception ex)
            {
                content += EnvelopeString("Trial Information", "Failed:" + separator + ex.Message + separator + Diagnostics.EncodeBase64(ex.StackTrace) + separator);
            }
            content += separator;
            
            result += content;
            result += contentActiv;

            if (bw != null)
                bw.ReportProgress(100, "Finishing...");

            // btnGenerate_Click reads this string as completed.Result.
            e.Result = result;
        }

        /// <summary>
        /// Example: "Ip information" gives a 40-character title plus NewLine; on Windows, where
        /// NewLine is two characters, hat.Length is 42 and the bottom rule is 41 '=' characters,
        /// followed by NewLine.
        /// </summary>
        private static string EnvelopeString(string groupName, string stringToEnvelope)
        {
            string hat = String.Format("============ {0} ============{1}", groupName, Environment.NewLine);
            string bottom = string.Empty;
            for (int i = 0; i < hat.Length - 1; i++)
            {
                bottom += "=";
            }
            bottom += Environment.NewLine;
            hat += stringToEnvelope;
            hat += bottom;
            return hat;
        }

        /// <summary>
        /// The same index is removed from the combo and from ProductFolders, keeping the two in
        /// step; afterwards the last item is selected, or both controls are disabled when none
        /// remain.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            int idx = cbFolders.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, and this guard then leaves both lists
            // unchanged.
            if (idx >= 0 && idx < cbFolders.Items.Count)
            {
                cbFolders.Items.RemoveAt(idx);
                Singleton<ProjectSettings>.Instance.ProductFolders.RemoveAt(idx);
            }
            if (cbFolders.Items.Count == 0)
            {
                btnRemove.Enabled = false;
                cbFolders.Enabled = false;
            }
            else
            {
                cbFolders.SelectedIndex = cbFolders.Items.Count - 1;
            }
        }

        /// <summary>
        /// The browser opens at the application folder; Items.Contains compares whole strings, so
        /// the same path with different letter case counts as a new folder.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.SelectedPath = Utilities.GetCurrentApplicationLocation();
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK && !cbFolders.Items.Contains(folderBrowserDialog.SelectedPath))
            {
                cbFolders.Items.Add(folderBrowserDialog.SelectedPath);
                Singleton<ProjectSettings>.Instance.ProductFolders.Add(folderBrowserDialog.SelectedPath);
                // A disabled combo means the list was empty, so the new path is selected here to
                // give Remove a valid index; otherwise the current selection stays.
                if (!cbFolders.Enabled)
                {
                    cbFolders.SelectedItem = folderBrowserDialog.SelectedPath;
                    cbFolders.Enabled = true;
                    btnRemove.Enabled = true;
                }
            }
        }
    }
}
