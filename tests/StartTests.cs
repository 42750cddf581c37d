/*
 * Tests the wizard's startup inside the wizard's own domain through WizardHost: the missing-file
 * check, the main window saving settings when it closes, and how uncaught exceptions are shown and
 * logged. Each run returns its findings as one string with parts joined by '|', and the test
 * splits them after the run returns.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Neurotec.LicenseCommon;
using Xunit;
using MainForm = Neurotec.ActivationWizardDotNetTrial.Forms.MainForm;

namespace Neurotec.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartRefusesNamingTheFirstMissingFile()
		{
			string message = WizardHost.RunWithout("pg.exe", () =>
			{
				try
				{
					WizardHost.CallPrivate(WizardHost.ProgramType, "CheckRequiredFiles");
					return null;
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					// The wizard's folder is taken inside the run, because the expected message
					// must name the folder as the wizard sees it.
					return e.InnerException.Message + "|" + Utilities.GetCurrentApplicationLocation();
				}
			});
			string[] parts = message.Split('|');
			Assert.Equal(string.Format("Required file pg.exe could not be found in {0} directory.", parts[1]), parts[0]);
		}

		[Fact]
		public void FullInstallOpensTheMainWindowAndClosingSavesTheSettings()
		{
			bool opened = WizardHost.Run(() =>
			{
				Singleton<ProjectSettings>.Instance.Products = new[] { "VeriFinger Standard SDK" };
				bool shown = false;
				WizardHost.Answer(form =>
				{
					shown = form is MainForm;
					// Only the main window is closed, and Closed waits until it is the last window
					// open.
					return shown && WizardHost.Closed(form);
				});
				WizardHost.CallPrivate(WizardHost.ProgramType, "Main");
				return shown;
			});
			Assert.True(opened);
			Assert.Contains("VeriFinger Standard SDK;", WizardHost.ReadFile("ActivationWizardDotNetTrial.Settings.xml"));
		}

		[Fact]
		public void UncaughtExceptionIsShownAndLogged()
		{
			string shown = WizardHost.Run(() =>
			{
				WizardHost.CatchUnhandled();
				string text = null;
				Form form = new Form();
				bool thrown = false;
				form.Paint += (sender, e) =>
				{
					// Paint can fire again after the throw, so the flag makes it throw only once.
					if (thrown)
						return;
					thrown = true;
					throw new InvalidOperationException("nobody catches this");
				};
				// The first step reads the message box text and clicks OK. The second closes the
				// form, which ends Application.Run.
				WizardHost.Answer(
					box => (text = WizardHost.MessageText(box)) != null && WizardHost.Click(box, "OK"),
					WizardHost.Closed);
				Application.Run(form);
				// Each run starts with the Logs folder removed, so the first file there is this
				// run's log.
				return text + "|" + File.ReadAllText(Directory.GetFiles(Utilities.LogPath.Replace('\\', '/'))[0]);
			});
			Assert.Contains("nobody catches this", shown.Split('|')[0]);
			Assert.Contains("Unhandled exception: System.InvalidOperationException: nobody catches this", shown.Split('|')[1]);
		}
	}
}
