/*
 * Builds a diagnostics report in a dialog and keeps a list of product folders shared with the
 * ProjectSettings singleton. The combo box items and ProjectSettings.ProductFolders are changed
 * together at the same index, so position in one matches position in the other. Generate hands
 * bwDiagnostics_DoWork to BusyForm.RunLongTask, which returns a string of sections, each framed by
 * EnvelopeString. The click handler then appends the log, normalizes line breaks, shows the text
 * and colors key phrases. The shown text can then be saved to a file or copied to the clipboard.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNetTrial.Misc.Entities;
using Neurotec.ActivationWizardDotNetTrial.Properties;
using Neurotec.Gui;
using Neurotec.LicenseCommon;

namespace Neurotec.ActivationWizardDotNetTrial.Forms
{
	public partial class DiagnosticsForm : Form
	{
		/// <summary>
		/// The combo box starts as a copy of the saved folder list, in the same order, so later
		/// removals by index hit the same folder in both.
		/// </summary>
		public DiagnosticsForm()
		{
			this.InitializeComponent();

			#region Product folders

			// With no saved folders the list and the remove button start disabled; btnAdd_Click
			// turns them back on when the first folder is added.
			if (Singleton<ProjectSettings>.Instance.ProductFolders.Count == 0)
			{
				this.cbFolders.Enabled = false;
				this.btnRemove.Enabled = false;
			}
			else
			{
				// BeginUpdate and EndUpdate hold off redrawing while items are added, and
				// selecting index 0 gives btnRemove a valid index from the start.
				this.cbFolders.BeginUpdate();
				foreach (string productFolder in Singleton<ProjectSettings>.Instance.ProductFolders)
				{
					this.cbFolders.Items.Add(productFolder);
				}
				this.cbFolders.SelectedIndex = 0;
				this.cbFolders.EndUpdate();
			}
			#endregion
		}

		private void btnSaveToFile_Click(object sender, EventArgs e)
		{
			// The filter offers .txt files first, with an "All files" fallback.
			this.saveFileDialog.Filter = string.Format("TXT files|{0}|All files|*.*", "*.txt");
			if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				var writer = new StreamWriter(this.saveFileDialog.FileName);
				string textToSave = this.rtbCompInf.Text;
				// Each "\n" in the box text becomes Environment.NewLine, so on Windows "a\nb" is
				// written as "a\r\nb".
				textToSave = textToSave.Replace("\n", Environment.NewLine);
				writer.Write(textToSave);
				writer.Close();
				Utilities.ShowInformation("File saved. Please email this file to Briradex or your distributor.");
			}
		}

		/// <summary>
		/// Shared by the context menu item and the copy button, so both give the same text and
		/// message.
		/// </summary>
		private void copyText()
		{
			// Before a report is generated the text is empty; nothing is copied then, since
			// Clipboard.SetText throws for an empty string.
			string stringToSave = this.rtbCompInf.Text.Replace("\n", Environment.NewLine);
			if (string.IsNullOrEmpty(stringToSave))
				return;

			Clipboard.SetText(stringToSave);
			Utilities.ShowInformation("Text copied. Please email this text to Briradex or your distributor.");
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.copyText();
		}

		private void btnCopyToClipboard_Click(object sender, EventArgs e)
		{
			this.copyText();
		}

		/// <summary>
		/// Asks whether activation should be checked, runs the collector, then adds the log section
		/// and highlights the report.
		/// </summary>
		private void btnGenerate_Click(object sender, EventArgs e)
		{
			bool checkActivation = false;
			if (Utilities.ShowQuestion("Should " + Utilities.GetCurrentApplicationName() + " check product activation?"))
			{
				checkActivation = true;
			}

			// Used only as a line separator between parts of the report.
			string envelopString = Environment.NewLine;

			// try to generate diagnostics
			try
			{
				Utilities.WriteToLog("Diagnostics generation started.");
				// checkActivation is passed along with the delegate, and bwDiagnostics_DoWork
				// casts its e.Argument to bool, so this argument must stay a bool.
				RunWorkerCompletedEventArgs resultArguments = BusyForm.RunLongTask("Please wait... this operation could take up to 10 minutes..",
				                                                                   "Generating diagnostics...", this.bwDiagnostics_DoWork, true, checkActivation);
				Utilities.WriteToLog("Diagnostics was generated.");
				// This is the string bwDiagnostics_DoWork assigns to e.Result.
				string result = (string) resultArguments.Result;


				#region log

				try
				{
					// A failure to read the log becomes a "Failed" section with the message and
					// the encoded stack trace, so the report is still shown.
					result += EnvelopeString("Log Information", string.Format("{0}{1}{0}", envelopString, Utilities.ReadLog()));
				}
				catch (Exception ex)
				{
					result += EnvelopeString("Log Information", "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) + envelopString);
				}

				#endregion

				// Both "\r\n" and "\n\r" first collapse to "\n", then every "\n" expands, so
				// "a\r\nb\n\rc" becomes "a\nb\nc" and then "a\r\nb\r\nc". Expanding first would
				// turn "\r\n" into "\r\r\n".
				result = result.Replace("\r\n", "\n");
				result = result.Replace("\n\r", "\n");
				result = result.Replace("\n", Environment.NewLine);

				// Highlighting runs only after the text is set; the "Failed" marker that every
				// catch block writes is shown in red. The spaces and comma in " Yes", " No," and "
				// No " keep those matches to the word standing alone.
				rtbCompInf.Text = result;
				Diagnostics.DoBold(rtbCompInf, "Failed", Color.Red);
				Diagnostics.DoBold(rtbCompInf, "Error", Color.Red); //Error retrieving data
				Diagnostics.DoBold(rtbCompInf, " Yes", Color.Green);
				Diagnostics.DoBold(rtbCompInf, " No,", Color.Red);
				Diagnostics.DoBold(rtbCompInf, ": No", Color.Red, 1);
				Diagnostics.DoBold(rtbCompInf, " No ", Color.Red);
				Diagnostics.DoBold(rtbCompInf, "NLibraryInfo Activated", Color.Black);

				//Installed runtimes
				Diagnostics.DoBold(rtbCompInf, "Visual C++ Runtime not detected!", Color.Red);

				//Running license managers
				Diagnostics.DoBold(rtbCompInf, "No pgs are running!", Color.Red);
				Diagnostics.DoBold(rtbCompInf, "Running licensing services:", Color.Black);
				Diagnostics.DoBold(rtbCompInf, "Configuration file (pgd.conf):", Color.Black);
				Diagnostics.DoBold(rtbCompInf, "Licensing service log file (pgd.log):", Color.Black);
				Diagnostics.DoBold(rtbCompInf, "No license managers are running!", Color.Red);

				//Product registration
				Diagnostics.DoBold(rtbCompInf, "Error retrieving data.", Color.Red);

				//Trial Information
				Diagnostics.DoBold(rtbCompInf, "Briradex Activation Service (PC)", Color.Red);
				Diagnostics.DoBold(rtbCompInf, "Briradex Activation Service (OLD)", Color.Red);
				Diagnostics.DoBold(rtbCompInf, "Briradex Activation Service (Trial)", Color.Green);
				Diagnostics.DoBold(rtbCompInf, "PG started.", Color.Green);
				Diagnostics.DoBold(rtbCompInf, "PG stopped", Color.Green);
				Diagnostics.DoBold(rtbCompInf, "pgd.log file not found!", Color.Red);
			}
			catch (Exception ex)
			{
				// Errors outside the per-section guards, such as from RunLongTask or the cast,
				// leave the earlier text in place and show only the message.
				Utilities.ShowError(string.Format("Failed to generate diagnostic information.{0}Details: {1}", envelopString, ex.Message));
			}
		}

		/// <summary>
		/// Collects the sections in a fixed order. Each section has its own try, so a failure is
		/// written as a "Failed" section and the later sections still run. Progress is reported at
		/// 0, 8, 12, 15, 20, 30, 50 and 100. The null check lets this run when the sender is not a
		/// BackgroundWorker.
		/// </summary>
		private void bwDiagnostics_DoWork(object sender, DoWorkEventArgs e)
		{
			bool checkActivation = (bool) e.Argument;
			string envelopString = Environment.NewLine;
			string resultText = string.Empty;
			var bw = sender as BackgroundWorker;
			if (bw != null)
			{
				bw.ReportProgress(0, "Collecting general information...");
			}

			//get licenses
			Diagnostics.LicenseToObtain = ProductList.GetLicenses(ProductList.GetComponents(Singleton<ProjectSettings>.Instance.Products));

			#region Computer and application information

			try
			{
				// The section holds the general information, then the application name and its
				// location, and ends with two line breaks.
				resultText += EnvelopeString("General Information",
				                             string.Format("{0}{1}{0}{2} location: {3}{0}{0}", envelopString, Diagnostics.GetGeneralInformation(),
				                                           Utilities.GetCurrentApplicationName(), Utilities.GetCurrentApplicationLocation()));
			}
			catch (Exception ex)
			{
				resultText += EnvelopeString("General Information",
				                             "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) +
				                             envelopString);
			}

			#endregion

			resultText += envelopString;

			if (bw != null)
			{
				bw.ReportProgress(8, "Collecting pg information...");
			}

			#region Running License Managers

			bool isTrial;
			try
			{
				resultText += EnvelopeString("Running license managers",
				                             string.Format("{0}{1}{0}", envelopString, WindowsServices.GetRunningPgsInfo(out isTrial)));
			}
			catch (Exception ex)
			{
				resultText += EnvelopeString("Running license managers",
				                             "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) +
				                             envelopString);
			}

			#endregion

			resultText += envelopString;

			if (bw != null)
			{
				bw.ReportProgress(12, "Collecting IP information...");
			}

			#region Network information

			try
			{
				resultText += EnvelopeString("IP information", string.Format("{0}{1}{0}", envelopString, Diagnostics.GetIpInformation()));
			}
			catch (Exception ex)
			{
				resultText += EnvelopeString("IP information",
				                             "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) + envelopString);
			}


			resultText += envelopString;

			#endregion

			if (bw != null)
			{
				bw.ReportProgress(15, "Collecting firewall information...");
			}

			#region Firewall information

			try
			{
				resultText += EnvelopeString("Firewall information",
				                             string.Format("{0}{1}{0}", envelopString, Diagnostics.GetFirewallInformation()));
			}
			catch (Exception ex)
			{
				resultText += EnvelopeString("Firewall information",
				                             "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) +
				                             envelopString);
			}
			resultText += envelopString;

			#endregion

			if (bw != null)
			{
				bw.ReportProgress(20, "Collecting runtimes information...");
			}

			#region Runtimes information

			try
			{
				resultText += EnvelopeString("Installed runtimes",
				                             string.Format("{0}{1}{0}", envelopString, Diagnostics.GetInstalledRuntimesInformation()));
			}
			catch (Exception ex)
			{
				resultText += EnvelopeString("Installed runtimes",
				                             "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) +
				                             envelopString);
			}
			resultText += envelopString;

			#endregion

			if (bw != null)
			{
				bw.ReportProgress(30, "Checking product registration...");
			}

			#region Product registration

			// Product registration goes into its own string because it is gathered before the
			// trial checks but placed after them in the final text.
			string productRegistrationText = string.Empty;
			try
			{
				productRegistrationText += EnvelopeString("Product registration",
				                                          string.Format("{0}{1}{0}", envelopString,
				                                                        Diagnostics.GetComponentInformation(Singleton<ProjectSettings>.Instance.ProductFolders.ToArray(),
				                                                                                            Diagnostics.LicenseToObtain,
				                                                                                            checkActivation)));
			}
			catch (Exception ex)
			{
				productRegistrationText += EnvelopeString("Product registration",
				                                          "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) +
				                                          envelopString);
			}

			productRegistrationText += envelopString;

			#endregion

			if (bw != null)
			{
				bw.ReportProgress(50, "Generating trial information...");
			}

			#region trial information

			string trialInfoText = string.Empty;

			try
			{
				// Each of the five trial checks has its own try, so one failure adds a "Failed
				// (Details: ...)" line and the rest still run; the outer catch only covers errors
				// outside them.
				string trialInformation = envelopString;
				try
				{
					// Only this line starts its result on a new line; the other trial lines keep
					// the result beside the label.
					trialInformation += string.Format("Proxy trial server test: {0}{1}{0}", envelopString,
					                                  Diagnostics.TestTrialServerThroughProxy());
				}
				catch (Exception ex)
				{
					trialInformation += string.Format("Proxy trial server test: Failed (Details: {0}){1}", ex.Message, envelopString);
				}
				try
				{
					trialInformation += string.Format("Trial server test: {0}{1}", Diagnostics.TestTrialServerHttp(), envelopString);
				}
				catch (Exception ex)
				{
					trialInformation += string.Format("Trial server test: Failed (Details: {0}){1}", ex.Message, envelopString);
				}
				try
				{
					trialInformation += string.Format("Trial server (sockets) test: {0}{1}",
					                                  Diagnostics.TestTrialServerSockets(), envelopString);
				}
				catch (Exception ex)
				{
					trialInformation += string.Format("Trial server (sockets) test: Failed (Details: {0}){1}", ex.Message, envelopString);
				}
				try
				{
					trialInformation += string.Format("Trial time left through proxy: {0}{1}",
					                                  Diagnostics.GetTrialTimeThroughProxyInformation(), envelopString);
				}
				catch (Exception ex)
				{
					trialInformation += string.Format("Trial time left through proxy: Failed (Details: {0}){1}", ex.Message, envelopString);
				}
				try
				{
					trialInformation += string.Format("Trial time left: {0}{1}", Diagnostics.GetTrialTimeLeftInformation(), envelopString);
				}
				catch (Exception ex)
				{
					trialInformation += string.Format("Trial time left: Failed (Details: {0}){1}", ex.Message, envelopString);
				}
				trialInfoText += EnvelopeString("Trial Information", trialInformation);
			}
			catch (Exception ex)
			{
				trialInfoText += EnvelopeString("Trial Information",
				                                "Failed:" + envelopString + ex.Message + envelopString + Diagnostics.EncodeBase64(ex.StackTrace) + envelopString);
			}
			trialInfoText += envelopString;

			#endregion

			// The final order is general, license managers, IP, firewall, runtimes, trial
			// information, then product registration.
			resultText += trialInfoText + productRegistrationText;

			if (bw != null)
			{
				bw.ReportProgress(100, "Finishing...");
			}

			// Everything is built as one string and handed back through e.Result; nothing here
			// touches the form's controls.
			e.Result = resultText;
		}

		/// <summary>
		/// Frames the content with a header "============ name ============" plus a newline, and a
		/// footer of '=' one shorter than the header's full length. For "IP information" the header
		/// is 40 characters, plus "\r\n" makes 42, so the footer has 41 '=' followed by a newline.
		/// No newline is added around the content, so callers start and end it with one.
		/// </summary>
		private static string EnvelopeString(string groupName, string stringToEnvelope)
		{
			string result = string.Format("============ {0} ============{1}", groupName, Environment.NewLine);
			string envelopLine = string.Empty;
			for (int i = 0; i < result.Length - 1; i++)
			{
				envelopLine += "=";
			}
			envelopLine += Environment.NewLine;
			result += stringToEnvelope;
			result += envelopLine;

			return result;
		}

		/// <summary>
		/// Removes the selected index from both the combo box and the saved list, and skips removal
		/// when nothing is selected (index -1).
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			int index = this.cbFolders.SelectedIndex;
			if (index >= 0 && index < this.cbFolders.Items.Count)
			{
				this.cbFolders.Items.RemoveAt(index);
				Singleton<ProjectSettings>.Instance.ProductFolders.RemoveAt(index);
			}
			if (this.cbFolders.Items.Count == 0)
			{
				this.btnRemove.Enabled = false;
				this.cbFolders.Enabled = false;
			}
			else
			{
				// After a removal the last folder is selected, so the remove button again has a
				// valid index.
				this.cbFolders.SelectedIndex = this.cbFolders.Items.Count - 1;
			}
		}

		/// <summary>
		/// The browser opens at the application location. A path already in the list, by exact
		/// string match, is ignored.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			this.folderBrowserDialog.SelectedPath = Utilities.GetCurrentApplicationLocation();
			if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				if (!this.cbFolders.Items.Contains(this.folderBrowserDialog.SelectedPath))
				{
					this.cbFolders.Items.Add(this.folderBrowserDialog.SelectedPath);
					Singleton<ProjectSettings>.Instance.ProductFolders.Add(this.folderBrowserDialog.SelectedPath);

					// The combo box is disabled only while it is empty, so the new folder is
					// selected only when it is the first; otherwise the current selection stays.
					if (!this.cbFolders.Enabled)
					{
						this.cbFolders.SelectedItem = this.folderBrowserDialog.SelectedPath;
						this.cbFolders.Enabled = true;
						this.btnRemove.Enabled = true;
					}
				}
			}
		}
	}
}
