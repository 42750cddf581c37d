/*
 * Wraps the advapi32 service control manager calls so no handle outlives a call. Each public
 * method opens its own manager handle, opens or creates the service with only the right it needs,
 * and closes both handles in finally blocks. UseService holds the shared open, act and close
 * sequence, and the start, stop, remove and query methods pass it a delegate that makes the single
 * native call. Marshal.GetLastWin32Error is read straight after the failing call, before any other
 * call can overwrite it.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.LicenseCommon
{
	/// <summary>
	/// Installs, starts, stops, removes and queries Windows services through the service control
	/// manager. A failure throws an exception whose message says what failed.
	/// </summary>
	public static class WindowsServices
	{
		#region Public types

		/// <summary>
		/// The service states, with the values of the service control manager.
		/// </summary>
		public enum ServiceStatus
		{
			/// <summary>
			/// The values must match the native service states, because QueryServiceStatus casts
			/// CurrentState straight to this enum.
			/// </summary>
			ServiceStopped = 1,
			ServiceStartPending = 2,
			ServiceStopPending = 3,
			ServiceRunning = 4,
			ServiceContinuePending = 5,
			ServicePausePending = 6,
			ServicePaused = 7,
		}

		/// <summary>
		/// Layout of SERVICE_STATUS_PROCESS.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct ServiceStatusProcess
		{
			/// <summary>
			/// Field order and sizes must match the native structure (9 uints, 36 bytes).
			/// ControlService fills only the first seven, which have SERVICE_STATUS's layout.
			/// </summary>
			public uint ServiceType;
			public uint CurrentState;
			public uint ControlsAccepted;
			public uint Win32ExitCode;
			public uint ServiceSpecificExitCode;
			public uint CheckPoint;
			public uint WaitHint;
			public uint ProcessId;
			public uint ServiceFlags;
		}

		#endregion

		#region Native methods

		private const uint ScManagerConnect = 0x0001;
		private const uint ScManagerCreateService = 0x0002;
		private const uint ServiceQueryStatus = 0x0004;
		private const uint ServiceStart = 0x0010;
		private const uint ServiceStop = 0x0020;
		private const uint Delete = 0x10000;
		private const uint ServiceAllAccess = 0xF01FF;
		private const uint ServiceWin32OwnProcess = 0x00000010;
		private const uint ServiceAutoStart = 0x00000002;
		private const uint ServiceErrorNormal = 0x00000001;
		private const uint ServiceControlStop = 0x00000001;
		private const int ScStatusProcessInfo = 0;
		/// <summary>
		/// The only two error codes that are not turned into exceptions: "does not exist" in
		/// IsServiceInstalled and "not active" in StopService.
		/// </summary>
		private const int ErrorServiceDoesNotExist = 1060;
		private const int ErrorServiceNotActive = 1062;

		/// <summary>
		/// The ANSI entry points marshal names in the system code page, so characters outside it
		/// are not passed through intact.
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "CreateServiceA", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr CreateService(IntPtr hScManager, string serviceName, string displayName, uint desiredAccess, uint serviceType,
			uint startType, uint errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);

		[DllImport("advapi32.dll", EntryPoint = "OpenServiceA", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern IntPtr OpenService(IntPtr hScManager, string serviceName, uint desiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "StartServiceA", SetLastError = true)]
		private static extern bool StartService(IntPtr hService, uint numServiceArgs, IntPtr serviceArgVectors);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool ControlService(IntPtr hService, uint control, ref ServiceStatusProcess status);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool DeleteService(IntPtr hService);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool QueryServiceStatusEx(IntPtr hService, int infoLevel, ref ServiceStatusProcess buffer, int bufferSize, out int bytesNeeded);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool CloseServiceHandle(IntPtr hScObject);

		#endregion

		#region Public static methods

		public static bool IsServiceInstalled(string name)
		{
			IntPtr scm = OpenManager(ScManagerConnect);
			try
			{
				// Only the query right is requested, so this check works for a caller who may not
				// start or delete the service.
				IntPtr service = OpenService(scm, name, ServiceQueryStatus);
				if (service == IntPtr.Zero)
				{
					int error = Marshal.GetLastWin32Error();
					// Any other failure, such as access denied, throws instead of answering false.
					if (error == ErrorServiceDoesNotExist)
					{
						return false;
					}
					throw Failure(ProjectSettings.FAILED_TO_GET_SERVICE_HANDLE, error);
				}
				CloseServiceHandle(service);
				return true;
			}
			finally
			{
				CloseServiceHandle(scm);
			}
		}

		public static void InstallService(string name, string displayName, string binaryPath)
		{
			// Creating a service needs the create right on the manager, which normally requires
			// administrator rights.
			IntPtr scm = OpenManager(ScManagerConnect | ScManagerCreateService);
			try
			{
				// Null account and password make the service run as LocalSystem; it has no
				// load-order group and no dependencies. A name that is already installed makes the
				// call fail and throw.
				IntPtr service = CreateService(scm, name, displayName, ServiceAllAccess, ServiceWin32OwnProcess, ServiceAutoStart, ServiceErrorNormal,
					binaryPath, null, IntPtr.Zero, null, null, null);
				if (service == IntPtr.Zero)
				{
					throw Failure(ProjectSettings.FAILED_TO_CREATE_SERVICE, Marshal.GetLastWin32Error());
				}
				CloseServiceHandle(service);
			}
			finally
			{
				CloseServiceHandle(scm);
			}
		}

		public static void StartService(string name)
		{
			UseService(name, ServiceStart, delegate(IntPtr service)
			{
				// Inside the delegate, these argument types pick the native StartService overload,
				// not the public string one.
				if (!StartService(service, 0, IntPtr.Zero))
				{
					throw Failure(ProjectSettings.FAILED_TO_START_SERVICE, Marshal.GetLastWin32Error());
				}
			});
		}

		/// <summary>
		/// Stopping a service that is not running is no error.
		/// </summary>
		public static void StopService(string name)
		{
			// This only sends the stop request and returns without waiting; a caller that needs
			// the stopped state must poll QueryServiceStatus.
			UseService(name, ServiceStop, delegate(IntPtr service)
			{
				ServiceStatusProcess status = new ServiceStatusProcess();
				if (!ControlService(service, ServiceControlStop, ref status))
				{
					int error = Marshal.GetLastWin32Error();
					if (error != ErrorServiceNotActive)
					{
						throw Failure("could not stop service", error);
					}
				}
			});
		}

		public static void RemoveService(string name)
		{
			// DeleteService only marks the service for deletion; the system removes it once it is
			// stopped and all its handles are closed.
			UseService(name, Delete, delegate(IntPtr service)
			{
				if (!DeleteService(service))
				{
					throw Failure(ProjectSettings.FAILED_TO_DELETE_SERVICE, Marshal.GetLastWin32Error());
				}
			});
		}

		public static ServiceStatus QueryServiceStatus(string name)
		{
			ServiceStatusProcess status;
			QueryServiceStatus(name, out status);
			// For example, CurrentState 4 gives ServiceRunning; a value outside 1 to 7 casts
			// without error to an unnamed enum value.
			return (ServiceStatus)status.CurrentState;
		}

		public static void QueryServiceStatus(string name, out ServiceStatusProcess status)
		{
			// A local is filled because an anonymous method cannot capture an out parameter; it is
			// copied to status after UseService returns.
			ServiceStatusProcess result = new ServiceStatusProcess();
			UseService(name, ServiceQueryStatus, delegate(IntPtr service)
			{
				int bytesNeeded;
				if (!QueryServiceStatusEx(service, ScStatusProcessInfo, ref result, Marshal.SizeOf(typeof(ServiceStatusProcess)), out bytesNeeded))
				{
					throw Failure("could not query service status", Marshal.GetLastWin32Error());
				}
			});
			status = result;
		}

		#endregion

		#region Private static methods

		private static IntPtr OpenManager(uint access)
		{
			IntPtr scm = OpenSCManager(null, null, access);
			if (scm == IntPtr.Zero)
			{
				// FAILED_TO_OPEN_SM is a format string whose {0} receives a line break.
				throw Failure(string.Format(ProjectSettings.FAILED_TO_OPEN_SM, Environment.NewLine), Marshal.GetLastWin32Error());
			}
			return scm;
		}

		/// <summary>
		/// Opens the named service with the given access, hands its handle to action and closes it.
		/// </summary>
		private static void UseService(string name, uint access, Action<IntPtr> action)
		{
			IntPtr scm = OpenManager(ScManagerConnect);
			try
			{
				IntPtr service = OpenService(scm, name, access);
				if (service == IntPtr.Zero)
				{
					throw Failure(ProjectSettings.FAILED_TO_GET_SERVICE_HANDLE, Marshal.GetLastWin32Error());
				}
				// The inner finally closes the service handle even when action throws, before the
				// outer finally closes the manager.
				try
				{
					action(service);
				}
				finally
				{
					CloseServiceHandle(service);
				}
			}
			finally
			{
				CloseServiceHandle(scm);
			}
		}

		private static Exception Failure(string what, int error)
		{
			// For example, "could not stop service (error 5)"; the plain Exception type leaves the
			// message as the only way to tell failures apart.
			return new Exception(string.Format("{0} (error {1})", what, error));
		}

		#endregion
	}
}
