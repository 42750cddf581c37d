/*
 * Drives the main window's start/stop button and checks both the panel text and the services.table
 * file, whose lines hold name, display name, binary path and state, separated by tabs. It then
 * calls WindowsServices directly and checks its Windows error codes. ClickStartStop holds the
 * shared script. Its first handler answers the non-trial service question, but only when the panel
 * starts out as Running. The second handler clicks the button once it is enabled and the panel
 * shows the expected state. The third waits for the panel to change and closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Neurotec.ActivationWizardDotNet.Misc.Entities;
using Neurotec.LicenseCommon;
using Xunit;
using MainForm = Neurotec.ActivationWizardDotNetTrial.Forms.MainForm;

namespace Neurotec.Tests
{
	public class ServiceTests
	{
		/// <summary>
		/// Opens the main window with a product chosen, clicks the start/stop button once the
		/// panel says before, and gives what the panel says after it, once it says something else.
		/// Answers No to the question asked when a service runs that is not the trial one.
		/// </summary>
		private static string ClickStartStop(string before)
		{
			// When question is false, the first handler returns true for whatever window comes
			// first, without touching it.
			bool question = before == "Running";
			Singleton<ProjectSettings>.Instance.Products = new[] { "VeriFinger Standard SDK" };
			string after = null;
			WizardHost.Answer(
				form => !question || (WizardHost.MessageText(form) ?? "").Contains("non trial SDK Activation Service") && WizardHost.Click(form, "No"),
				form => form is MainForm && WizardHost.Field<Label>(form, "lblPgIsRunning").Text == before
					&& WizardHost.Field<Button>(form, "btnStartStop").Enabled && WizardHost.Clicked(WizardHost.Field<Button>(form, "btnStartStop")),
				form => form is MainForm && (after = WizardHost.Field<Label>(form, "lblPgIsRunning").Text) != before && WizardHost.Closed(form));
			Application.Run(new MainForm());
			return after;
		}

		[Fact]
		public void StartButtonInstallsAndStartsTheService()
		{
			string panel = WizardHost.Run(() => ClickStartStop("Not running!"));
			Assert.Equal("Running", panel);
			// State 4 is the Windows running state; the stop test expects 1, the stopped state.
			Assert.Equal(string.Format("Briradex\tBriradex activation service\t{0}\t4\n", Path.Combine(WizardHost.Folder, "pg.exe")),
				WizardHost.ReadFile("services.table"));
		}

		[Fact]
		public void StopButtonStopsTheRunningService()
		{
			string panel = WizardHost.Run(() =>
			{
				// The service is started before the window opens so that the panel begins at
				// Running.
				NProtectionGovernor.Create("Briradex", Path.Combine(Utilities.GetCurrentApplicationLocation(), "pg.exe")).Start();
				return ClickStartStop("Running");
			});
			Assert.Equal("Not running!", panel);
			Assert.EndsWith("\t1\n", WizardHost.ReadFile("services.table"));
		}

		[Fact]
		public void StartWithTheServiceInstalledInstallsItAnew()
		{
			string panel = WizardHost.Run(() =>
			{
				// Two older entries are installed first. Afterwards the table holds only the trial
				// service's line, with the wizard's own path.
				WindowsServices.InstallService("Lorrozo", "old activation service", "/nowhere/pg.exe");
				WindowsServices.InstallService("Briradex", "old activation service", "/nowhere/pg.exe");
				return ClickStartStop("Not running!");
			});
			Assert.Equal("Running", panel);
			Assert.Equal(string.Format("Briradex\tBriradex activation service\t{0}\t4\n", Path.Combine(WizardHost.Folder, "pg.exe")),
				WizardHost.ReadFile("services.table"));
		}

		[Fact]
		public void RefusedStartShowsTheWizardsError()
		{
			// Without pg.exe the start fails with Windows error 2, file not found, and the wizard
			// shows that detail under its own message.
			string message = WizardHost.RunWithout("pg.exe", () =>
			{
				Singleton<ProjectSettings>.Instance.Products = new[] { "VeriFinger Standard SDK" };
				string text = null;
				WizardHost.Answer(
					form => form is MainForm && WizardHost.Clicked(WizardHost.Field<Button>(form, "btnStartStop")),
					form => (text = WizardHost.MessageText(form)) != null && WizardHost.Click(form, "OK"),
					form => form is MainForm && WizardHost.Closed(form));
				Application.Run(new MainForm());
				return text;
			});
			Assert.Equal(string.Format("Failed to install Briradex activation service.{0}Details: could not start service (error 2).", Environment.NewLine), message);
		}

		[Fact]
		public void ServiceManagerAnswersAsWindowsDoes()
		{
			string result = WizardHost.Run(() =>
			{
				string pg = Path.Combine(Utilities.GetCurrentApplicationLocation(), "pg.exe");
				Assert.False(WindowsServices.IsServiceInstalled("Briradex"));
				WindowsServices.InstallService("Briradex", "activation", pg);
				// Names match without regard to case, so the lower-case name hits the existing
				// service and gives error 1073, service exists.
				Assert.Equal("could not create service (error 1073)", Assert.Throws<Exception>(() => WindowsServices.InstallService("briradex", "again", pg)).Message);
				WindowsServices.StopService("Briradex");
				WindowsServices.StartService("Briradex");
				// After Stop, a Start succeeds. A second Start then fails with 1056, already
				// running.
				Assert.Equal("could not start service (error 1056)", Assert.Throws<Exception>(() => WindowsServices.StartService("Briradex")).Message);
				WindowsServices.ServiceStatusProcess status;
				WindowsServices.QueryServiceStatus("Briradex", out status);
				// The process id reads 0 even while the service is running.
				Assert.Equal(0u, status.ProcessId);
				Assert.Equal(WindowsServices.ServiceStatus.ServiceRunning, (WindowsServices.ServiceStatus)status.CurrentState);
				WindowsServices.RemoveService("Briradex");
				// After removal, the handle lookup fails with 1060, no such service.
				Assert.Equal("could not get service handle (error 1060)", Assert.Throws<Exception>(() => WindowsServices.QueryServiceStatus("Briradex")).Message);
				return "done";
			});
			Assert.Equal("done", result);
		}
	}
}
