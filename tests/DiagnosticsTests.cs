/*
 * Drives the diagnostics window with scripted answers to check four things: the report it builds,
 * its save and copy buttons, the list of product folders, and one private version comparison. The
 * report tests pass RunProcess the same two values that Generate takes, as text, and check the
 * report that comes back. The other window tests run their dialog inside WizardHost.Run. Each
 * handler chains its checks with &&, so it clicks or closes only once the window it gets is the
 * expected one in the expected state. The ProjectSettings singleton carries settings in and out:
 * tests set it before the window opens and read or save it afterwards.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNetTrial.Forms;
using Neurotec.LicenseCommon;
using Neurotec.Stubs;
using Xunit;

namespace Neurotec.Tests
{
	public class DiagnosticsTests
	{
		/// <summary>
		/// Generates the report in the diagnostics window, answering the activation question,
		/// with the proxy at the port unless it is 0. Runs in a process of its own.
		/// </summary>
		public static string Generate(string checkActivation, int proxyPort)
		{
			// The window is built only after these values are set, so it sees these products and
			// this proxy. A port of 0 leaves UseProxy false.
			ProjectSettings settings = Singleton<ProjectSettings>.Instance;
			settings.Products = new[] { "VeriFinger Standard SDK", "SentiSight SDK" };
			settings.UseProxy = proxyPort > 0;
			settings.ProxyAddress = "127.0.0.1";
			settings.ProxyPort = proxyPort;
			// Assigned inside the third handler. Because of the && chain, the window closes only
			// once the text is non-empty, so an empty report keeps the dialog open instead of
			// returning "".
			string report = null;
			// There are three steps: click Generate, answer the question about checking activation
			// with the given button, then read the filled report and close. The ?? "" covers
			// windows for which MessageText yields null.
			WizardHost.Answer(
				form => form is DiagnosticsForm && WizardHost.Click(form, "Generate"),
				box => (WizardHost.MessageText(box) ?? "").Contains("check product activation") && WizardHost.Click(box, checkActivation),
				form => form is DiagnosticsForm && (report = WizardHost.Field<RichTextBox>(form, "rtbCompInf").Text).Length > 0 && WizardHost.Closed(form));
			// ShowDialog blocks until the last handler closes the window. Only then are the
			// Failures checked, so any recorded handler failure becomes an exception instead of a
			// returned report.
			new DiagnosticsForm().ShowDialog();
			if (WizardHost.Failures.Count > 0)
				throw new InvalidOperationException(string.Join(Environment.NewLine, WizardHost.Failures));
			return report;
		}

		[Fact]
		public void ReportWithoutTheActivationCheckHasEverySection()
		{
			// "No" skips the licence check, and "0" leaves the proxy off.
			string report = WizardHost.RunProcess("No", "0");
			foreach (string section in new[] { "General Information", "Running activation services", "Ip information", "Firewall information",
				"Installed runtimes", "Trial Information", "Product registration", "Log Information" })
			{
				Assert.Contains("============ " + section + " ============", report);
			}
			// "is obtained" appears only in the licence-check lines, so its absence shows that the
			// No answer was honoured.
			Assert.DoesNotContain("is obtained", report);
			Assert.Contains("Component information for: " + WizardHost.Folder, report);
			// The company's own assemblies come first, with title, version and date.
			int own = report.IndexOf("Briradex License Manager(Neurotec.LicenseManager.dll): Ver 4.1.NET, Managed: True, Created: ");
			// IndexOf gives -1 when the text is absent, so > 0 proves the entry exists. The next
			// check places it before the SDK's own entry.
			Assert.True(own > 0);
			Assert.True(own < report.IndexOf("Neurotec(Neurotec.dll): Ver "));
			Assert.Contains(" pg.exe" + Environment.NewLine, report);
			// What this host lacks shows as the report's own failure lines.
			Assert.Contains("Failed to generate firewall information.", report);
			Assert.Contains("Installed runtimes: Error retrieving data.", report);
			// The tab is the report's indentation under the heading.
			Assert.Contains("Internet reported IP address:" + Environment.NewLine + "\tNot available", report);
		}

		[Fact]
		public void ReportWithTheActivationCheckAsksForTheChosenProductsLicences()
		{
			// The log collects what the trial server refuses. The server is built with 0, and its
			// actual Port is read back and passed to the child process as text.
			using (StringWriter log = new StringWriter())
			using (TrialServer server = new TrialServer(0, log))
			{
				string report = WizardHost.RunProcess("Yes", server.Port.ToString());
				// The two chosen products expand to three licences, each reported as not obtained.
				// They come in the same order that ProductTests expects from GetLicenses.
				Assert.Contains(string.Format("License for SentiSight is obtained: False{0}License for Fingerprint Extractor is obtained: False{0}"
					+ "License for Fingerprint Matcher is obtained: False{0}{0}Finished obtain", Environment.NewLine), report);
				// The SDK's own assemblies report their native modules, which nothing activates.
				foreach (string assembly in new[] { "Neurotec.dll", "Neurotec.Licensing.dll" })
					Assert.Matches(" " + Regex.Escape(assembly) + @", Managed: True\n\s+NLibraryInfo Activated: No\n", report);
				Assert.Contains("Component information for: " + WizardHost.Folder, report);
				// The trial check goes through the proxy to the trial server, which answers 403.
				// The report keeps both the wizard's message and the server's detail.
				Assert.Contains("Proxy trial server test: Failed (Details: Failed to initialize connection to the trial server." + Environment.NewLine
					+ "Details: The remote server returned an error: (403) Forbidden.)", report);
				// The log shows that the request reached the trial server through the proxy.
				Assert.Contains("refused: GET http://licensing-server.example/cgi-bin/cgi HTTP/1.1", log.ToString());
			}
		}

		[Fact]
		public void SaveWritesWindowsLineEndsAndCopyFillsTheClipboard()
		{
			// A fresh GUID name keeps runs apart; the finally below deletes the file.
			string path = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".txt");
			string[] result = WizardHost.Run(path, file =>
			{
				string[] seen = new string[2];
				// Seeding the clipboard shows that the first Copy, made while the report is still
				// empty, leaves it unchanged.
				Clipboard.SetText("before");
				DiagnosticsForm diagnostics = new DiagnosticsForm();
				RichTextBox report = WizardHost.Field<RichTextBox>(diagnostics, "rtbCompInf");
				// The script copies the empty report and records the clipboard, then sets text
				// with a bare \n and presses Save. It fills the save dialog, confirms "File
				// saved." and copies again. It confirms "Text copied.", records the clipboard and
				// closes. Checking form.Enabled keeps a handler waiting while a modal child is
				// still open.
				WizardHost.Answer(
					form => form == diagnostics && WizardHost.Click(form, "Copy text to clipboard"),
					form => form == diagnostics && (seen[0] = Clipboard.GetText()) != null && (report.Text = "first line\nsecond line") != null
						&& WizardHost.Click(form, "Save text to file..."),
					dialog => dialog != diagnostics && WizardHost.MessageText(dialog) == null && SaveAs(diagnostics, dialog, file),
					box => (WizardHost.MessageText(box) ?? "").StartsWith("File saved.") && WizardHost.Click(box, "OK"),
					form => form == diagnostics && form.Enabled && WizardHost.Click(form, "Copy text to clipboard"),
					box => (WizardHost.MessageText(box) ?? "").StartsWith("Text copied.") && WizardHost.Click(box, "OK"),
					form => form == diagnostics && (seen[1] = Clipboard.GetText()) != null && WizardHost.Closed(form));
				diagnostics.ShowDialog();
				return seen;
			});
			try
			{
				Assert.Equal("before", result[0]);
				// The second copy comes back with Environment.NewLine where the text box held \n.
				Assert.Equal("first line" + Environment.NewLine + "second line", result[1]);
				// The saved file always gets \r\n, whatever the platform's line end.
				Assert.Equal("first line\r\nsecond line", File.ReadAllText(path));
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Types the path into the save dialog and clicks Save.
		/// </summary>
		private static bool SaveAs(DiagnosticsForm diagnostics, Form dialog, string path)
		{
			// The dialog object lives in the form's saveFileDialog field. Its file-name box is
			// reached through a private field of that object, not through the window passed in.
			SaveFileDialog save = WizardHost.Field<SaveFileDialog>(diagnostics, "saveFileDialog");
			WizardHost.Field<ComboBox>(save, "fileNameComboBox").Text = path;
			return WizardHost.Click(dialog, "Save");
		}

		[Fact]
		public void AddAndRemoveKeepTheProductFolders()
		{
			// After Remove, the settings still hold the folder added here. The first Add appends
			// the browsed folder. The second Add of the same folder leaves the list unchanged, so
			// duplicates are not added.
			string[] result = WizardHost.Run(() =>
			{
				ProjectSettings settings = Singleton<ProjectSettings>.Instance;
				settings.ProductFolders.Add("/opt/product");
				string[] seen = new string[3];
				WizardHost.Answer(
					form => form is DiagnosticsForm && Select(form, 0) && WizardHost.Clicked(WizardHost.Field<Button>(form, "btnRemove")),
					form => form is DiagnosticsForm && (seen[0] = string.Join(";", settings.ProductFolders)) != null && WizardHost.Clicked(WizardHost.Field<Button>(form, "btnAdd")),
					dialog => dialog.Text == "Browse For Folder" && WizardHost.Click(dialog, "OK"),
					form => form is DiagnosticsForm && form.Enabled && (seen[1] = string.Join(";", settings.ProductFolders)) != null && WizardHost.Clicked(WizardHost.Field<Button>(form, "btnAdd")),
					dialog => dialog.Text == "Browse For Folder" && WizardHost.Click(dialog, "OK"),
					form => form is DiagnosticsForm && form.Enabled && (seen[2] = string.Join(";", settings.ProductFolders)) != null && WizardHost.Closed(form));
				new DiagnosticsForm().ShowDialog();
				// Saving writes the list to the settings file that the last assert reads.
				settings.Save();
				return seen;
			});
			// OK in the browse dialog yields the wizard folder. Trailing slashes are trimmed on
			// both sides because either form may end with one.
			string added = WizardHost.Folder.TrimEnd('/');
			Assert.Equal("/opt/product", result[0]);
			Assert.Equal("/opt/product;" + added, result[1].TrimEnd('/'));
			Assert.Equal(result[1], result[2]);
			// The saved value is the folders joined by ';' with a trailing ';', for example
			// "/opt/product;<added>;".
			Assert.Contains("value=\"/opt/product;" + result[1].Substring("/opt/product;".Length) + ";\"", WizardHost.ReadFile("ActivationWizardDotNetTrial.Settings.xml"));
		}

		[Fact]
		public void InstalledRuntimesCompareTheVersionsAsNumbers()
		{
			// Build 4053 passes and build 42 fails. Compared as text, "42" would sort after
			// "4053", so the parts must be compared as numbers.
			Assert.True((bool)WizardHost.CallPrivate(typeof(Diagnostics), "CheckRuntimeVersion", "x86_Microsoft.VC80.CRT_1fc8b3b9a1e18e3b_8.0.50727.4053_x-ww_e6967989"));
			Assert.False((bool)WizardHost.CallPrivate(typeof(Diagnostics), "CheckRuntimeVersion", "x86_Microsoft.VC80.CRT_1fc8b3b9a1e18e3b_8.0.50727.42_x-ww_0de06acd"));
		}

		/// <summary>
		/// Always returns true so it can sit inside a handler's &amp;&amp; chain.
		/// </summary>
		private static bool Select(Form form, int index)
		{
			WizardHost.Field<ComboBox>(form, "cbFolders").SelectedIndex = index;
			return true;
		}
	}
}
