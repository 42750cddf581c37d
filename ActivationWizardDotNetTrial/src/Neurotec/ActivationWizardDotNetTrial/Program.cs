/*
 * Starts the application: it sets an English UI culture, checks that required executables and
 * libraries sit beside the application, and hands focus to an already running instance instead of
 * starting a second one. It then checks for administrator rights, refusing to run on Windows NT
 * 6.0 and later without them, shows MainForm and, once the form closes or fails, saves
 * ProjectSettings. Each step before the form catches its own failures: a failed culture step is
 * ignored, a failed instance or privilege check is logged, and a missing file ends the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using Neurotec.ExceptionHandling;
using Neurotec.ActivationWizardDotNetTrial.Forms;
using Neurotec.LicenseCommon;

namespace Neurotec.ActivationWizardDotNetTrial
{
    internal static class Program
    {
        /// <summary>
        /// Looks for each listed file in the application's own folder and throws on the first one
        /// missing, with a message naming that file and the folder; Main shows the message and
        /// exits, so no later startup step runs.
        /// </summary>
        private static void CheckRequiredFiles()
        {
            string dir = Utilities.GetCurrentApplicationLocation();
            string[] files = new string[]
			{
                "pg.exe",
                "NCore.dll",
				"NLicenseManager.dll",
				"NLicensing.dll",
				"Neurotec.dll",
				"Neurotec.LicenseManager.dll",
				"Neurotec.Licensing.dll"
			};

            foreach (string file in files)
            {
                string filepath = Path.Combine(dir, file);
                if (!File.Exists(filepath))
                {
                    throw new Exception(String.Format("Required file {0} could not be found in {1} directory.", file, dir));
                }
            }
        }

        // The main entry point for the application.
        [STAThread]
        static void Main()
        {
			// Created before any other startup step; the instance is not kept in a variable.
			new UnhandledException();

			System.Globalization.CultureInfo ci;
			// Any exception from the culture lookup is swallowed, leaving the thread's UI culture
			// as it was and letting startup go on.
			try
			{
				ci = System.Globalization.CultureInfo.GetCultureInfo("en-us");
                if (ci != null)
                {
				    System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
                }
                else
                {
                    ci = System.Globalization.CultureInfo.GetCultureInfo("en");
                }
                if (ci != null)
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
                }
            }
			catch
			{
			}

            // Runs before the single-instance check, so a missing file is reported even when
            // another copy is already running.
            try
            {
                CheckRequiredFiles();
            }
            catch (Exception ex)
            {
                Utilities.ShowError(ex.Message);
                Utilities.ExitApplication();
                return;
            }
            try
            {
                // If an earlier instance is found, it is brought to the front and this process
                // returns before the form is shown and before the settings save in the finally
                // block.
                Process priorProcess = SingleInstance.PriorProcess();
                if (priorProcess != null)
                {
                    SingleInstance.SetFocus(priorProcess);
                    return;
                }
            }
            catch (Exception ex)
            {
                // A failed check is only logged, so the wizard starts anyway, possibly beside
                // another instance.
                Utilities.WriteToLog(String.Format("Failed to check for launched Activation Wizards! Reason: {0}", ex));
            }
            // Stays true unless the privilege check below clears it; an exception during that
            // check leaves it true.
            bool run = true;
            try
            {
                WindowsPrincipal myPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                if (!myPrincipal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    // NT version 6.0 is Windows Vista; from there on a non-administrator is
                    // refused, while older systems only get a warning and continue.
                    bool isVista = (Environment.OSVersion.Version >= new Version("6.0.0")) && (Environment.OSVersion.Platform == PlatformID.Win32NT);
                    if (isVista)
                    {
                        Utilities.ShowInformation(String.Format("{0} needs administrator rights to function.{1}Please run this program as administrator.", Utilities.GetCurrentApplicationName(), Environment.NewLine));
                        run = false;
                    }
                    else
                    {
                        Utilities.ShowInformation(String.Format("Some of {0} functionality will not be available.{1}You should run this program as administrator.", Utilities.GetCurrentApplicationName(), Environment.NewLine));
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.WriteToLog(String.Format("Failed to save check current user privileges! Reason: {0}", ex));
            }
            if (run)
            {
                // The finally block saves settings even when the form throws; a save failure is
                // shown and logged but caught, so an exception from Application.Run still
                // propagates.
                try
                {
                    // The text rendering default must be set before the first window is created,
                    // hence before Application.Run.
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new Forms.MainForm());
                }
                finally
                {
                    try
                    {
                        ProjectSettings.Instance.Save();
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.ShowError("Failed to save Activation Wizard settings!");
                        Utilities.WriteToLog(String.Format("Failed to save Activation Wizard settings! Reason: {0}", ex));
                    }
                }
            }
        }
    }
}
