/*
 * Wraps one Windows service, by name, and the process that hosts it, for installing, starting,
 * stopping, removing and describing it. Instances come from QueryExisting, which wraps whichever
 * of the old and current service names are installed, or from Create, which installs the service
 * under a given executable path. The cached process handle is refreshed only at construction from
 * QueryExisting and after Start, and GetInfo reads the executable's location, version resource,
 * status and the configuration file next to it from that process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Neurotec.LicenseCommon;

namespace Neurotec.ActivationWizardDotNet.Misc.Entities
{
	public class NProtectionGovernor
	{
		public const string DescriptionPgTrial = "Briradex Activation Service (Trial)";
		public const string DescriptionPgPc = "Briradex Activation Service (PC)";
		public const string DescriptionPgOld = "Briradex Activation Service (OLD)";

		/// <summary>
		/// Hosting process of the running service, or null when it was not running at the last
		/// lookup; Create leaves it null until Start.
		/// </summary>
		private Process _service;
		private readonly string _serviceName;
		private readonly string _path;

		/// <summary>
		/// Used for services already installed; only looks up the hosting process and installs
		/// nothing.
		/// </summary>
		private NProtectionGovernor(string serviceName)
		{
			this._serviceName = serviceName;
			this._service = NProtectionGovernor.FindProcess(serviceName);
		}

		/// <summary>
		/// Installs the service if it is absent, but does not start it or look up a process.
		/// </summary>
		private NProtectionGovernor(string serviceName, string path)
		{
			this._serviceName = serviceName;
			this._path = path;
			Install();
		}

		public bool IsObsolete { get { return this._serviceName == ProjectSettings.N_SERVICE_NAME_OLD; } }

		/// <summary>
		/// A process id of 0 from the status query means the service has no running process, so
		/// null is returned.
		/// </summary>
		private static Process FindProcess(string serviceName)
		{
			WindowsServices.ServiceStatusProcess ssp;
			WindowsServices.QueryServiceStatus(serviceName, out ssp);
			if (ssp.ProcessId == 0)
			{
				return null;
			}
			return Process.GetProcessById((int)ssp.ProcessId);
		}

		/// <summary>
		/// Checks the old name before the current one, so an array holding both lists the old
		/// service first.
		/// </summary>
		public static NProtectionGovernor[] QueryExisting()
		{
			string[] names = new string[] { ProjectSettings.N_SERVICE_NAME_OLD, ProjectSettings.N_SERVICE_NAME };
			List<NProtectionGovernor> list = new List<NProtectionGovernor>();
			foreach (string name in names)
			{
				if (!WindowsServices.IsServiceInstalled(name))
				{
					continue;
				}
				list.Add(new NProtectionGovernor(name));
			}
			return list.ToArray();
		}

		public static NProtectionGovernor Create(string serviceName, string path)
		{
			return new NProtectionGovernor(serviceName, path);
		}

		/// <summary>
		/// Does nothing if a service with this name already exists, even if it points to another
		/// executable.
		/// </summary>
		public void Install()
		{
			if (WindowsServices.IsServiceInstalled(this._serviceName))
			{
				return;
			}

			WindowsServices.InstallService(this._serviceName, ProjectSettings.N_SERVICE_DESCRIPTION, this._path);
		}

		/// <summary>
		/// Looks the process up again after starting, because the cached one may be null or belong
		/// to an earlier run.
		/// </summary>
		public void Start()
		{
			Install();

			WindowsServices.StartService(this._serviceName);

			this._service = NProtectionGovernor.FindProcess(this._serviceName);
		}

		/// <summary>
		/// Blocks the caller, polling every 500 ms until the service reports stopped, with no time
		/// limit.
		/// </summary>
		public void Stop()
		{
			if (!WindowsServices.IsServiceInstalled(_serviceName))
			{
				return;
			}
			WindowsServices.StopService(_serviceName);
			WindowsServices.ServiceStatus status;
			do
			{
				Thread.Sleep(500);
				status = WindowsServices.QueryServiceStatus(_serviceName);
			}
			while (status != WindowsServices.ServiceStatus.ServiceStopped);
		}

		public void Remove()
		{
			if (!WindowsServices.IsServiceInstalled(this._serviceName))
			{
				return;
			}

			WindowsServices.RemoveService(this._serviceName);
		}

		/// <summary>
		/// An uninstalled service is reported as stopped rather than as an error.
		/// </summary>
		public WindowsServices.ServiceStatus GetStatus()
		{
			if (!WindowsServices.IsServiceInstalled(_serviceName))
			{
				return WindowsServices.ServiceStatus.ServiceStopped;
			}
			return WindowsServices.QueryServiceStatus(_serviceName);
		}

		/// <summary>
		/// Returns an empty string when no hosting process is known. Errors reading the
		/// configuration file are written into the text, but errors reaching the process module or
		/// its directory propagate.
		/// </summary>
		public string GetInfo()
		{
			if (_service == null)
				return string.Empty;

			StringBuilder str = new StringBuilder();

			str.AppendFormat("Location: {0}{1}  Created: {2}{3}",
					_service.MainModule.FileName,
					Environment.NewLine,
					File.GetLastWriteTime(_service.MainModule.FileName),
					Environment.NewLine);

			FileVersionInfo serviceInfo = FileVersionInfo.GetVersionInfo(_service.MainModule.FileName);

			str.AppendFormat("  Company: {0}{1}  Version: {2}{3}  Description: {4}{5}  Copyright: {6}{7}  Service status: {8}{9}{9}",
						serviceInfo.CompanyName, Environment.NewLine,
						serviceInfo.FileVersion.Replace(',', '.'), Environment.NewLine,
						serviceInfo.FileDescription, Environment.NewLine,
						serviceInfo.LegalCopyright, Environment.NewLine,
						GetStatus(), Environment.NewLine
					);

			string appPath = Path.GetDirectoryName(_service.MainModule.FileName);

			if (appPath == null)
				throw new Exception("Failed to find path to module");

			string configPath = Path.Combine(appPath, ProjectSettings.LOCATION_PGD);

			str.AppendFormat("Configuration file (pgd.conf): ");
			try
			{
				if (!File.Exists(configPath))
				{
					str.AppendLine("Not found");
				}
				else
				{
					string fullText = string.Empty;
					using (StreamReader reader = new StreamReader(configPath))
					{
						// Each line is prefixed with a newline, so the appended text starts on a
						// fresh line after the heading.
						while (!reader.EndOfStream)
						{
							fullText += Environment.NewLine + reader.ReadLine();
						}

						// Reached when the file exists but is empty.
						if (fullText == string.Empty)
						{
							fullText = "pgd.conf file not found!" + Environment.NewLine;
						}

						fullText += Environment.NewLine;
					}

					str.Append(fullText);
				}
			}
			catch (Exception e)
			{
				str.AppendFormat("Error occured while quering information! Reason: {0}{1}", e.Message, Environment.NewLine);
			}

			return str.ToString();
		}
	}
}
