using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Neurotec.LicenseCommon
{
	/// <summary>
	/// Finds another running copy of this program and brings it to the front.
	/// </summary>
	public static class SingleInstance
	{
		#region Native methods

		private const int SwRestore = 9;

		[DllImport("user32.dll")]
		private static extern bool IsIconic(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		#endregion

		#region Public static methods

		/// <summary>
		/// Another process of this program started from the same file, or null.
		/// </summary>
		public static Process PriorProcess()
		{
			string location = Assembly.GetEntryAssembly().Location;
			int currentId = Process.GetCurrentProcess().Id;
			foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(location)))
			{
				if (process.Id != currentId && string.Equals(process.MainModule.FileName, location, StringComparison.OrdinalIgnoreCase))
				{
					return process;
				}
			}
			return null;
		}

		/// <summary>
		/// Restores the process's main window if it is minimized and makes it the foreground window.
		/// </summary>
		public static void SetFocus(Process process)
		{
			IntPtr hWnd = process.MainWindowHandle;
			if (IsIconic(hWnd))
			{
				ShowWindowAsync(hWnd, SwRestore);
			}
			SetForegroundWindow(hWnd);
		}

		#endregion
	}
}
