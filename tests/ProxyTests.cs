/*
 * Checks how the wizard handles its proxy. The dialog shows the saved values and stores new ones
 * only on OK, and the password never reaches the settings file. Closing writes pgd.conf, and the
 * next start reads it back. Trial requests go through the configured proxy, and the status keeps
 * refreshing after the diagnostics window closes mid-request. Both Describe overloads format a
 * proxy as "enabled address:port user/password", so values from the settings and from the dialog
 * compare as one string. Open clicks a menu item on the main form through WizardHost.Later.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNetTrial.Forms;
using Neurotec.LicenseCommon;
using Neurotec.Stubs;
using Xunit;

namespace Neurotec.Tests
{
	public class ProxyTests
	{
		private static string Describe(ProjectSettings settings)
		{
			return Describe(settings.UseProxy, settings.ProxyAddress, settings.ProxyPort, settings.ProxyUsername, settings.ProxyPassword);
		}

		private static string Describe(bool enabled, string address, int port, string username, string password)
		{
			return string.Format("{0} {1}:{2} {3}/{4}", enabled, address, port, username, password);
		}

		private static bool Open(Form main, string menuItem)
		{
			return WizardHost.Later(main, WizardHost.Field<ToolStripMenuItem>(main, menuItem).PerformClick);
		}

		[Fact]
		public void ProxyDialogShowsTheSavedValuesAndOkStoresThem()
		{
			string[] seen = WizardHost.Run(() =>
			{
				ProjectSettings settings = Singleton<ProjectSettings>.Instance;
				settings.Products = new[] { "VeriFinger Standard SDK" };
				// The old values differ from what Fill types, so each recorded string shows which
				// set is current.
				settings.ProxyAddress = "old.proxy";
				settings.ProxyPort = 8080;
				settings.ProxyUsername = "olduser";
				settings.ProxyPassword = "oldpass";
				string[] values = new string[3];
				// The script opens the dialog and cancels after typing, records the settings,
				// opens it again and confirms with OK, acknowledges the restart notice, and
				// closes.
				WizardHost.Answer(
					main => main is MainForm && Open(main, "proxyForActivationToolStripMenuItem"),
					dialog => dialog is ConnectionSettingsForm && Fill(values, 0, (ConnectionSettingsForm)dialog) && WizardHost.Click(dialog, "Cancel"),
					main => main is MainForm && main.Enabled && (values[1] = Describe(Singleton<ProjectSettings>.Instance)) != null && Open(main, "proxyForActivationToolStripMenuItem"),
					dialog => dialog is ConnectionSettingsForm && Fill(values, 2, (ConnectionSettingsForm)dialog) && WizardHost.Click(dialog, "OK"),
					box => (WizardHost.MessageText(box) ?? "").StartsWith("In order to apply the changes") && WizardHost.Click(box, "OK"),
					main => main is MainForm && WizardHost.Closed(main));
				Application.Run(new MainForm());
				values[2] = Describe(settings);
				settings.Save();
				return values;
			});
			// Cancel leaves the saved values as they were. OK stores all five values, including
			// turning the proxy on.
			Assert.Equal("False old.proxy:8080 olduser/oldpass", seen[0]);
			Assert.Equal("False old.proxy:8080 olduser/oldpass", seen[1]);
			Assert.Equal("True proxy.local:3128 user/secret", seen[2]);
			string stored = WizardHost.ReadFile("ActivationWizardDotNetTrial.Settings.xml");
			// The password is kept out of the file both as plain text and as Base64 of its UTF-8
			// bytes.
			Assert.DoesNotContain(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("secret")), stored);
			Assert.DoesNotContain("secret", stored);
		}

		/// <summary>
		/// Records what the dialog shows, then types the new proxy into it.
		/// </summary>
		private static bool Fill(string[] values, int index, ConnectionSettingsForm dialog)
		{
			values[index] = Describe(dialog.ProxyEnabled, dialog.ProxyAddress, dialog.ProxyPort, dialog.ProxyUsername, dialog.ProxyPassword);
			dialog.ProxyEnabled = true;
			dialog.ProxyAddress = "proxy.local";
			dialog.ProxyPort = 3128;
			dialog.ProxyUsername = "user";
			dialog.ProxyPassword = "secret";
			return true;
		}

		[Fact]
		public void ClosingWritesPgdConfAndTheNextStartReadsItBack()
		{
			string[] result = WizardHost.Run(() =>
			{
				ProjectSettings settings = Singleton<ProjectSettings>.Instance;
				settings.Products = new[] { "VeriFinger Standard SDK" };
				settings.ProxyPort = 8080;
				// The file holds a trailing comment, a negative port and an extra LicenseFile
				// line. The proxy server and user are read back and the proxy is turned on, while
				// the -3 port is ignored, so 8080 stays. The rewritten file carries 8080, drops
				// the comment and the LicenseFile line, and keeps the rest.
				File.WriteAllText("pgd.conf", "Mode = server\nTrialProxyServer = proxy.local # the office proxy\nTrialProxyPort = -3\nTrialProxyUsername = user\nLicenseFile = x.lic\n");
				WizardHost.Answer(main => main is MainForm && WizardHost.Closed(main));
				Application.Run(new MainForm());
				return new[] { Describe(settings), File.ReadAllText("pgd.conf") };
			});
			Assert.Equal("True proxy.local:8080 user/", result[0]);
			Assert.Equal(string.Format("Mode = server{0}TrialProxyServer = proxy.local{0}TrialProxyPort = 8080{0}TrialProxyUsername = user{0}", Environment.NewLine), result[1]);
		}

		[Fact]
		public void TrialRequestsGoThroughTheProxyToTheStandInWhichRefusesThem()
		{
			using (StringWriter log = new StringWriter())
			using (TrialServer server = new TrialServer(0, log))
			{
				// Run hands the server's port to the delegate as port.
				string[] result = WizardHost.Run(server.Port, port =>
				{
					ProjectSettings settings = Singleton<ProjectSettings>.Instance;
					settings.Products = new[] { "VeriFinger Standard SDK" };
					settings.UseProxy = true;
					settings.ProxyAddress = "127.0.0.1";
					settings.ProxyPort = port;
					string panel = null;
					// The handler waits until the trial panel shows Details, meaning the refusal
					// has reached it through the proxy.
					WizardHost.Answer(main => main is MainForm && (panel = WizardHost.Field<Label>(main, "nLabel").Text).Contains("Details") && WizardHost.Closed(main));
					Application.Run(new MainForm());
					// With the proxy off, the same call goes direct. Its result, whether a value
					// or an exception message, must lack the 403 that came back through the proxy.
					settings.UseProxy = false;
					string direct;
					try
					{
						direct = Diagnostics.GetTrialTimeThroughProxyInformation();
					}
					catch (Exception e)
					{
						direct = e.Message;
					}
					return new[] { panel, direct };
				});
				Assert.Equal(string.Format("Trial Information:\n\nFailed to initialize connection to the trial server.{0}Details: The remote server returned an error: (403) Forbidden.", Environment.NewLine), result[0]);
				Assert.StartsWith("Failed to initialize connection to the trial server.", result[1]);
				Assert.DoesNotContain("403", result[1]);
				// The log's last line is the request that went through the proxy.
				Assert.EndsWith(" refused: GET http://licensing-server.example/cgi-bin/stats.cgi HTTP/1.1" + Environment.NewLine, log.ToString());
			}
		}

		[Fact]
		public void RefreshingGoesOnAfterTheDiagnosticsWindowClosesMidPass()
		{
			// A proxy that holds each request for two seconds, so the refresh is mid-pass.
			TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
			proxy.Start();
			// The loop ends when proxy.Stop in the finally makes AcceptTcpClient throw. The thread
			// is a background one, so it cannot hold the process open.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient client = proxy.AcceptTcpClient();
						Thread.Sleep(2000);
						client.Close();
					}
				}
				catch (SocketException)
				{
					// Stopped.
				}
			}) { IsBackground = true }.Start();
			try
			{
				string status = WizardHost.Run(((IPEndPoint)proxy.LocalEndpoint).Port, port =>
				{
					ProjectSettings settings = Singleton<ProjectSettings>.Instance;
					settings.Products = new[] { "VeriFinger Standard SDK" };
					settings.UseProxy = true;
					settings.ProxyAddress = "127.0.0.1";
					settings.ProxyPort = port;
					DateTime closed = DateTime.MaxValue;
					string text = null;
					// The script waits for the status to read "Refreshing ... " and then opens
					// diagnostics. It notes when the diagnostics window closes, waits four
					// seconds, twice the proxy's hold, and then reads the status.
					WizardHost.Answer(
						main => main is MainForm && WizardHost.Field<ToolStripStatusLabel>(main, "tslblStatus").Text == "Refreshing ... " && Open(main, "generateDiagnosticsInformationToolStripMenuItem"),
						dialog => dialog is DiagnosticsForm && (closed = DateTime.Now) != DateTime.MinValue && WizardHost.Later(dialog, dialog.Close),
						main => main is MainForm && DateTime.Now > closed.AddSeconds(4) && (text = WizardHost.Field<ToolStripStatusLabel>(main, "tslblStatus").Text) != null && WizardHost.Closed(main));
					Application.Run(new MainForm());
					return text;
				});
				// The status still starts with "Refreshing", so the pass went on after the window
				// closed.
				Assert.StartsWith("Refreshing", status);
			}
			finally
			{
				proxy.Stop();
			}
		}
	}
}
