/*
 * Starts the desktop application. It first tries to switch the UI culture to English, then checks
 * that the required files sit next to the executable. If another copy of the program is already
 * running, it brings that copy to the front and stops. It then checks for administrator rights
 * before showing MainForm. Errors in the culture, single-instance and rights steps are ignored so
 * startup goes on, but a missing file shows an error and exits. Once the main form's message loop
 * ends, normally or by an exception, the settings held by the ProjectSettings singleton are saved.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Neurotec.LicenseCommon;

namespace Neurotec.ActivationWizardDotNetTrial
{
    static class Program
    {
        /// <summary>
        /// Looks for each of the seven listed files directly in the application's directory. It
        /// throws on the first missing one, so the message names only that file; Main turns the
        /// exception into an error box and exits.
        /// </summary>
        static void CheckRequiredFiles()
        {
            string location = Utilities.GetCurrentApplicationLocation();
            string[] files = {
                ProjectSettings.LOCATION_PG,
                ProjectSettings.LOCATION_N_CORE,
                ProjectSettings.LOCATION_N_LICENSE_MANAGER,
                ProjectSettings.LOCATION_N_LICENSING,
                ProjectSettings.LOCATION_NEUROTEC,
                ProjectSettings.LOCATION_NEUROTEC_LICENSE_MANAGER,
                ProjectSettings.LOCATION_NEUROTEC_LICENSING
            };
            foreach (string file in files)
            {
                string path = Path.Combine(location, file);
                if (!File.Exists(path))
                {
                    throw new Exception(string.Format("Required file {0} could not be found in {1} directory.",
                        file, location));
                }
            }
        }

        [STAThread]
        static void Main()
        {
            new Neurotec.ExceptionHandling.UnhandledException();
            CultureInfo usCulture;
            // Any exception here is swallowed and leaves the thread's UI culture unchanged. The
            // "en" culture is tried only when "en-us" yields null.
            try
            {
                usCulture = CultureInfo.GetCultureInfo("en-us");
                if (usCulture != null)
                {
                    Thread.CurrentThread.CurrentUICulture = usCulture;
                }
                else
                {
                    usCulture = CultureInfo.GetCultureInfo("en");
                }
                if (usCulture != null)
                {
                    Thread.CurrentThread.CurrentUICulture = usCulture;
                }
            }
            catch
            {
            }

            try
            {
                CheckRequiredFiles();
            }
            catch (Exception ex)
            {
                // Exits before the single-instance and rights checks, and before any settings are
                // saved.
                Utilities.ShowError(ex.Message);
                Utilities.ExitApplication();
                return;
            }

            try
            {
                // When a prior process is found, this instance only focuses it and returns, so it
                // never saves settings. An error during the lookup lets startup continue as if no
                // other copy were running.
                Process priorProcess = SingleInstance.PriorProcess();
                if (priorProcess != null)
                {
                    SingleInstance.SetFocus(priorProcess);
                    return;
                }
            }
            catch
            {
            }

            // Stays true if the rights check throws, so a failed check does not block startup.
            bool runApplication = true;
            try
            {
                WindowsIdentity i = WindowsIdentity.GetCurrent();
                WindowsPrincipal p = new WindowsPrincipal(i);
                if (!p.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    // Windows NT 6.0 and later refuse to run without administrator rights, while
                    // older systems only warn and continue. For example, version 5.1 on Win32NT
                    // gives false, so the app starts with a warning.
                    bool isVistaOrGreater = Environment.OSVersion.Version >= new Version("6.0.0") && Environment.OSVersion.Platform == PlatformID.Win32NT;
                    if (isVistaOrGreater)
                    {
                        Utilities.ShowInformation(string.Format(
                            "{0} needs administrator rights to function.{1}" +
                            "Please run this program as administrator.",
                            Utilities.GetCurrentApplicationName(), Environment.NewLine));
                        runApplication = false;
                    }
                    else
                    {
                        Utilities.ShowInformation(string.Format(
                            "Some of {0} functionality will not be available.{1}" +
                            "You should run this program as administrator.",
                            Utilities.GetCurrentApplicationName(), Environment.NewLine));
                    }
                }
            }
            catch
            {
            }

            if (runApplication)
            {
                try
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new MainForm());
                }
                finally
                {
                    // Runs even when Run throws. Save errors are swallowed so they cannot replace
                    // the original exception or break shutdown.
                    try
                    {
                        Singleton<ProjectSettings>.Instance.Save();
                    }
                    catch { }
                }
            }
        }
    }
}
