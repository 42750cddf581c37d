/*
 * Making one instance routes UI-thread exceptions (Application.ThreadException) and all other
 * unhandled ones (AppDomain) to Report, which logs the exception and then shows an error box.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Neurotec.LicenseCommon;

namespace Neurotec.ExceptionHandling
{
	/// <summary>
	/// Once made, shows and logs every exception that no code catches, on the UI thread and on
	/// other threads.
	/// </summary>
	public class UnhandledException
	{
		public UnhandledException()
		{
			// This must run before the first window is created, or Windows Forms throws
			// InvalidOperationException.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += OnThreadException;
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Report(e.Exception);
		}

		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// An ExceptionObject that is not an Exception becomes null here, and the box then says
			// "unknown error".
			Report(e.ExceptionObject as Exception);
		}

		private static void Report(Exception exception)
		{
			Utilities.WriteToLog("Unhandled exception: {0}", exception);
			MessageBox.Show(null, string.Format("An unexpected error occurred.{0}Details: {1}", Environment.NewLine, exception == null ? "unknown error" : exception.Message),
				Utilities.GetCurrentApplicationName() + " - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
