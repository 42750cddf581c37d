/*
 * Inspects DLL files to tell managed from unmanaged ones and to collect the NModule descriptions
 * they expose. It also provides helpers for message boxes, logging, Unix time conversion and file
 * search. Managed assemblies are examined inside a temporary AppDomain: the caller stores inputs
 * with SetData, a static helper runs through DoCallBack and writes its result back with SetData,
 * and unloading the domain releases the loaded assemblies. Unmanaged DLLs are checked through
 * their PE export table for functions ending in the file name plus "ModuleOf"; when such exports
 * exist, the DLL is loaded and each export is called to get an NModule handle. Each library loaded
 * this way is freed only after all paths are processed. Utilities supplies the application name
 * that is used for domain names, dialog captions and log file names.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using Neurotec.Licensing;

namespace Neurotec.LicenseCommon
{
	/// <summary>
	/// Static helpers with no instance state; data crosses AppDomains only through the
	/// SetData/GetData keys "Path", "Paths", "ReflectionOnly", "ResultString" and "Result".
	/// </summary>
	public class NDllOperations
	{
		#region Private constants

		/// <summary>
		/// Message id and ChangeWindowMessageFilter flags used by SetAllowDropFiles: MSGFLT_ADD
		/// lets the message pass the filter and MSGFLT_REMOVE blocks it again.
		/// </summary>
		private const uint WM_DROPFILES = 0x233;
		private const uint MSGFLT_ADD = 1;
		private const uint MSGFLT_REMOVE = 2;

		#endregion

		#region Public static methods

		/// <summary>
		/// Reads the PE header through PeFile; true means the optional header is PE32+, i.e. a
		/// 64-bit image, whether or not the image is managed.
		/// </summary>
		public static bool IsDll64(string fileName)
		{
			using (PeFile file = new PeFile(fileName))
			{
				return file.IsPe32Plus();
			}
		}

		/// <summary>
		/// Returns false for the Win9x family and for NT major versions 3 to 5, and true for NT 6.
		/// Any other platform or major version also returns true through the final return; for
		/// example, NT 10.0 falls out of the inner switch.
		/// </summary>
		private static bool IsAboveVista()
		{
			OperatingSystem winOS = Environment.OSVersion;
			switch (winOS.Platform)
			{
				case PlatformID.Win32Windows:
					{
						switch (winOS.Version.Minor)
						{
							case 0:  // Windows 95
							case 10: // Windows 98
							case 90: // Windows ME
								return false;
							default:
								break;
						}
					}
					break;
				case PlatformID.Win32NT:
					{
						switch (winOS.Version.Major)
						{
							case 3:
							case 4:
							case 5:
								return false;
							case 6:
								return true;
						}
					}
					break;
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// Adds WM_DROPFILES to the window message filter, or removes it, so that drag-and-drop
		/// messages from less privileged processes can reach this one. Does nothing when
		/// IsAboveVista returns false.
		/// </summary>
		public static void SetAllowDropFiles(bool allow)
		{
			if (!IsAboveVista())
			{
				return;
			}

			IntPtr library = IntPtr.Zero;
			uint oldError = 0;

			try
			{
				// Suppresses system error dialogs while user32 is loaded; the previous mode is
				// restored in finally.
				oldError = NativeMethods.SetErrorMode(NativeMethods.ErrorModes.SemFailCriticalErrors | NativeMethods.ErrorModes.SemNoOpenFileErrorBox);
				library = NativeMethods.LoadLibrary("user32.dll");
				// The function is looked up at runtime rather than imported because older systems
				// lack it; a zero address skips the call.
				IntPtr address = NativeMethods.GetProcAddress(library, "ChangeWindowMessageFilter");
				if (address != IntPtr.Zero)
				{
					uint flags = allow ? MSGFLT_ADD : MSGFLT_REMOVE;
					var cwmf = (ChangeWindowMessageFilter)Marshal.GetDelegateForFunctionPointer(address, typeof(ChangeWindowMessageFilter));
					cwmf(WM_DROPFILES, flags);
				}
			}
			catch
			{

			}
			finally
			{
				NativeMethods.FreeLibrary(library);
				NativeMethods.SetErrorMode((NativeMethods.ErrorModes)oldError);
			}
		}

		/// <summary>
		/// Reads the CLR runtime header entry of the PE data directory; a nonzero RVA means the
		/// image carries managed metadata. Throws for an unrecognised optional-header magic, and IO
		/// errors propagate, which GetDllType turns into NotDll.
		/// </summary>
		public static bool IsDotNetAssembly(string fileName)
		{
			//The file pointer is set to the ClrDirectoryHeaderRVA
			//60  4  PE Header pointer
			//PE header = 24 bytes
			//MagicPE32 Header ='10B' 96 bytes total up to RVA
			//MagicPE32+ Header ='20B' 112 bytes total up to RVA
			//  IMAGE_DATA_DIRECTORY pluses
			// DWORD   Export Table RVA
			// DWORD   Export Table Size
			// DWORD   Import Table RVA
			// DWORD   Import Table Size
			// DWORD   Resource Table RVA
			// DWORD   Resource Table Size
			// DWORD   Exception Table RVA
			// DWORD   Exception Table Size
			// DWORD   Certificate Table RVA
			// DWORD   Certificate Table Size
			// DWORD   Base Relocation Table RVA
			// DWORD   Base Relocation Table Size
			// DWORD   Debug RVA
			// DWORD   Debug Size
			// DWORD   Copyright RVA
			// DWORD   Copyright Size
			// DWORD   Global Ptr RVA
			// DWORD   Always 0

			//  DWORD   Thread Local Storage (TLS) RVA
			// DWORD   TLS Size
			// DWORD   Load Configuration Table RVA
			// DWORD   Load Configuration Table Size


			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					// Offset 60 (0x3C) of the DOS header holds the file offset of the PE
					// signature.
					fs.Position = 60;
					uint headerPos = br.ReadUInt32();
					// 24 bytes = 4-byte signature + 20-byte COFF header, so this lands on the
					// optional header's magic.
					fs.Position = headerPos + 24;
					UInt16 magicPE32 = br.ReadUInt16();
					int offset;
					switch (magicPE32)
					{
						// 523 is 0x20B (PE32+), whose data directories start 112 bytes into the
						// optional header; 267 is 0x10B (PE32), where they start at 96.
						case 523:
							offset = 112;
							break;
						case 267:
							offset = 96;
							break;
						default:
							throw new Exception("Invalid Image Format");
					}

					// The CLR runtime header is data directory index 14, and each entry is 8 bytes
					// (RVA, then size). Example: with the PE signature at 128 in a PE32 file, the
					// read is at 128 + 24 + 96 + 112 = 360.
					fs.Position = headerPos + 24 + offset + 14 * 8;
					uint assemVal = br.ReadUInt32();
					return (assemVal != 0x0);
				}
			}
		}

		/// <summary>
		/// Classifies by extension first and then by the CLR header; ToLower makes the check
		/// case-insensitive, so "A.DLL" qualifies.
		/// </summary>
		public static NDllType GetDllType(string path)
		{
			string p = path.ToLower();
			if (!p.EndsWith(".dll"))
			{
				// Only dll files can contain NativeModule information
				return NDllType.NotDll;
			}

			try
			{
				return IsDotNetAssembly(path) ? NDllType.Managed : NDllType.Unmanaged;
			}
			catch
			{
				// Unreadable files and non-PE content, which make IsDotNetAssembly throw, are
				// reported as NotDll instead of failing.
				return NDllType.NotDll;
			}
		}

		/// <summary>
		/// Checks the pointer size of the process, so a 32-bit process on a 64-bit OS returns
		/// false.
		/// </summary>
		public static bool IsComputer64()
		{
			return (IntPtr.Size > 4);
		}

		/// <summary>
		/// Dispatches on the type from GetDllType; NotDll or any other value throws
		/// NotSupportedException.
		/// </summary>
		public static bool GetInfoFunctionExists(string path, NDllType type)
		{
			switch (type)
			{
				case NDllType.Unmanaged:
					return GetInfoFunctionExistsUnmanaged(path);
				case NDllType.Managed:
					return GetInfoFunctionExistsManaged(path);
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Runs inside the temporary domain created by GetInfoFunctionExistsManaged. It reads
		/// "Path" and reports "yes", "no" or an exception message through "ResultString"; the value
		/// is preset to "no" so that a run finding no field leaves that answer.
		/// </summary>
		private static void GetInfoFunctionExistsManagedHelper()
		{
			AppDomain.CurrentDomain.SetData("ResultString", @"no");
			// Dependencies of a reflection-only load are not resolved automatically; the handler
			// looks for them beside the inspected file.
			AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(appDomain_ReflectionOnlyAssemblyResolve);
			try
			{
				Assembly assembly;
				string path = (string)AppDomain.CurrentDomain.GetData("Path");
				assembly = Assembly.ReflectionOnlyLoadFrom(path);

				//Test NativeModule

				List<FieldInfo> nativeModules = new List<FieldInfo>();
				// A type that throws during inspection is skipped; if GetTypes itself throws, the
				// outer catch takes over.
				foreach (Type ty in assembly.GetTypes())
				{
					try
					{
						// Reflection-only types are matched by name.
						if (!IsObsoleteReflectionOnly(ty))
						{
							FieldInfo fi = ty.GetField("NativeModule");
							if ((fi != null) && fi.IsStatic && fi.IsPublic && !IsObsoleteReflectionOnly(fi))
							{
								// Compared by FullName because the reflection-only field type is a
								// different Type object from the runtime NModule.
								if (fi.FieldType.FullName == typeof(NModule).FullName)
								{
									nativeModules.Add(fi);
								}
							}
						}
					}
					catch (Exception)
					{
						continue;
					}
				}
				if (nativeModules.Count > 0)
				{
					AppDomain.CurrentDomain.SetData("ResultString", "yes");
					return;
				}
			}
			catch (Exception e)
			{
				AppDomain.CurrentDomain.SetData("ResultString", e.Message);
			}
		}

		private static Assembly appDomain_ReflectionOnlyAssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				string path = (string)AppDomain.CurrentDomain.GetData("Path");
				string newPath = String.Format("{0}.dll", Path.Combine(Path.GetDirectoryName(path), args.Name.Substring(0, args.Name.IndexOf(','))));
				return Assembly.ReflectionOnlyLoadFrom(newPath);
			}
			catch
			{
				return Assembly.ReflectionOnlyLoad(args.Name);
			}
		}

		/// <summary>
		/// Creates a throwaway AppDomain so the assembly loaded for inspection is released by
		/// AppDomain.Unload in finally. Any result other than "yes", including an exception
		/// message, counts as false.
		/// </summary>
		private static bool GetInfoFunctionExistsManaged(string path)
		{
			AppDomain domain = null;
			try
			{
				domain = AppDomain.CreateDomain(Utilities.GetCurrentApplicationName());
				domain.SetData("Path", path);
				domain.DoCallBack(GetInfoFunctionExistsManagedHelper);
				string res = (string)domain.GetData("ResultString");

				switch (res)
				{
					case "yes":
						return true;
					case "no":
						return false;
					default:
						return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (domain != null)
				{
					AppDomain.Unload(domain);
				}
			}
		}

		/// <summary>
		/// Does not load the DLL; it only reads the export table.
		/// </summary>
		private static bool GetInfoFunctionExistsUnmanaged(string path)
		{
			try
			{
				string name = Path.GetFileNameWithoutExtension(path);
				// Examples: "NCoreX" and "NdmAbc" both return false without the file being read.
				if (name.Contains("NCore"))
				{
					//NOTE: NCore is always in system path
					// so we skip it and avoid unwanted loading of unknown location library
					return false;
				}

				if (name.StartsWith("Ndm"))
				{
					return false;
				}

				//check is the file a 64 bit dll
				bool is64bit = false;
				string[] exports = GetDllExports(path, ref is64bit);
				// A PE32+ file in a 32-bit process is rejected; the throw is caught below and
				// becomes false.
				if (is64bit && (!IsComputer64()))
				{
					throw new Exception("This program or computer is not x64 system. Trying to load x64 file.");
				}

				if (exports == null || exports.Length == 0)
				{
					throw new Exception("There are no exports in an unmanaged dll.");
				}

				List<string> calls = new List<string>();

				// For "Abc.dll", exports named "AbcModuleOf" or "xAbcModuleOf" both match, since
				// only the end of the name is compared.
				string s = String.Format("{0}ModuleOf", name);
				for (int i = 0; i < exports.Length; i++)
				{
					if (exports[i].EndsWith(s))
					{
						calls.Add(exports[i]);
					}
				}

				return (calls.Count != 0);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns null if domain creation, the helper or the cast fails; otherwise it returns an
		/// entry for each path, in input order. "Path" is seeded empty here, and the helper
		/// overwrites it for each file before loading.
		/// </summary>
		public static NDllInformation[] GetInfoForManaged(string[] paths, bool reflectionOnly)
		{
			AppDomain domain = null;
			try
			{
				domain = AppDomain.CreateDomain(Utilities.GetCurrentApplicationName());
				domain.SetData("Paths", paths);
				domain.SetData("ReflectionOnly", reflectionOnly);
				domain.SetData("Path", String.Empty);
				domain.DoCallBack(GetLibraryInfoForManagedHelper);
				return (NDllInformation[])domain.GetData("Result");
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (domain != null)
				{
					AppDomain.Unload(domain);
				}
			}
		}

		/// <summary>
		/// Resolver for normal loads: it loads the dependency from the same folder, with no
		/// fallback, so a load failure propagates.
		/// </summary>
		private static Assembly appDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			String path = (string)AppDomain.CurrentDomain.GetData("Path");
			string newPath = Path.Combine(Path.GetDirectoryName(path),
				args.Name.Substring(0, args.Name.IndexOf(','))) + ".dll";
			return Assembly.LoadFrom(newPath);
		}

		/// <summary>
		/// Whether a member of a reflection-only assembly is marked Obsolete. Such members give their
		/// attributes only as CustomAttributeData.
		/// </summary>
		private static bool IsObsoleteReflectionOnly(MemberInfo member)
		{
			// Reflection-only attributes cannot be instantiated, so a match is made on the full
			// name of the attribute constructor's declaring type.
			return CustomAttributeData.GetCustomAttributes(member).Any(a => a.Constructor.DeclaringType.FullName == typeof(ObsoleteAttribute).FullName);
		}

		/// <summary>
		/// Returns, as text, the first constructor argument of the first attribute whose type
		/// equals attribute; [AssemblyTitle("X")] gives "X". Returns an empty string when no
		/// matching attribute has an argument.
		/// </summary>
		private static string FindAttribute(IList<CustomAttributeData> attributes, Type attribute)
		{
			foreach (CustomAttributeData data in attributes)
			{
				if (data.Constructor.DeclaringType == attribute)
				{
					foreach (CustomAttributeTypedArgument p in data.ConstructorArguments)
					{
						return p.Value.ToString();
					}
				}
			}

			return String.Empty;
		}

		/// <summary>
		/// Gathers one file's information inside the temporary domain. "Path" is updated first so
		/// the resolve handlers search this file's folder. Errors go into li.Error instead of being
		/// thrown, and CreationTime stays at its default if the file date cannot be read.
		/// </summary>
		private static NDllInformation GetLibraryInfoForManagedHelper(string path)
		{
			bool reflectionOnly = (bool)AppDomain.CurrentDomain.GetData("ReflectionOnly");

			AppDomain.CurrentDomain.SetData("Path", path);
			// The reflection-only resolver is attached when reflectionOnly is set or the image is
			// PE32+; otherwise the ordinary resolver is attached.
			if (reflectionOnly || IsDll64(path))
			{
				AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += new ResolveEventHandler(appDomain_ReflectionOnlyAssemblyResolve);
			}
			else
			{
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(appDomain_AssemblyResolve);
			}

			NDllInformation li = new NDllInformation(path, NDllType.Managed);
			List<ModuleInfo> infos = new List<ModuleInfo>();
			try
			{
				li.CreationTime = File.GetCreationTime(path);
			}
			catch
			{

			}

			try
			{
				Assembly assembly;
				if (reflectionOnly)
				{
					assembly = Assembly.ReflectionOnlyLoadFrom(path);
					try
					{
						li.AssemblyVersion = assembly.GetName().Version;
						IList<CustomAttributeData> attributes = CustomAttributeData.GetCustomAttributes(assembly);
						li.AssemblyTitle = FindAttribute(attributes, typeof(AssemblyTitleAttribute));
						li.AssemblyCopyrightAttribute = FindAttribute(attributes, typeof(AssemblyCopyrightAttribute));
						li.AssemblyVersionAttribute = FindAttribute(attributes, typeof(AssemblyInformationalVersionAttribute));
					}
					catch { }
				}
				else
				{
					// A full load lets fi.GetValue read the static NativeModule value; each public
					// static, non-obsolete NModule field becomes a ModuleInfo.
					assembly = Assembly.LoadFrom(path);
					foreach (Type ty in assembly.GetTypes())
					{
						try
						{
							if (ty.GetCustomAttributes(typeof(ObsoleteAttribute), false).Length == 0)
							{
								FieldInfo fi = ty.GetField("NativeModule");
								if ((fi != null) && fi.IsStatic && fi.IsPublic && (fi.GetCustomAttributes(typeof(ObsoleteAttribute), false).Length == 0))
								{
									if (fi.FieldType == typeof(NModule))
									{
										NModule module = (NModule)fi.GetValue(null);
										infos.Add(new ModuleInfo(module));
									}
								}
							}
						}
						catch (Exception exce)
						{
							li.Error.Add(exce.Message);
						}
					}
				}
			}
			catch (Exception e)
			{
				li.Error.Add(e.Message);
			}

			li.ModuleInfos = infos.ToArray();
			return li;
		}

		/// <summary>
		/// DoCallBack entry point: reads "Paths" and stores the collected array in "Result", or
		/// null if any path throws.
		/// </summary>
		private static void GetLibraryInfoForManagedHelper()
		{
			List<NDllInformation> infos = new List<NDllInformation>();

			AppDomain.CurrentDomain.SetData("Result", null);
			String[] paths = (String[])AppDomain.CurrentDomain.GetData("Paths");

			try
			{
				foreach (string path in paths)
				{
					NDllInformation info = GetLibraryInfoForManagedHelper(path);
					infos.Add(info);
				}

				AppDomain.CurrentDomain.SetData("Result", infos.ToArray());
			}
			catch (Exception)
			{
				AppDomain.CurrentDomain.SetData("Result", null);
			}
		}

		/// <summary>
		/// Works in the current process and gives each path at most one entry; a path whose
		/// processing throws is left out, so the array can be shorter than paths. Libraries loaded
		/// here are freed in finally, after all entries have been built.
		/// </summary>
		public static NDllInformation[] GetInfoForUnmanaged(string[] paths, bool reflectionOnly)
		{
			List<IntPtr> iptrs = new List<IntPtr>(); //list of pointers to loaded libs
			List<NDllInformation> infos = new List<NDllInformation>();

			try
			{
				foreach (string path in paths)
				{
					FileVersionInfo fvi = null;
					// creationTime stays DateTime.Now when the creation time cannot be read, and
					// fvi stays null when the version info cannot be read.
					DateTime creationTime = DateTime.Now;
					try
					{
						fvi = FileVersionInfo.GetVersionInfo(path);
						creationTime = File.GetCreationTime(path);
					}
					catch
					{

					}

					// PE32+ files and reflection-only requests are recorded with file data only,
					// without loading them or calling into them.
					if (reflectionOnly || IsDll64(path))
					{
						NDllInformation li = new NDllInformation(path, NDllType.Unmanaged);
						li.FileVersionInfo = fvi;
						li.CreationTime = creationTime;
						infos.Add(li);
					}
					else
					{
						try
						{
							NDllInformation li;
							// A library without a matching ModuleOf export gets an entry with no
							// error and no modules.
							if (GetInfoFunctionExists(path, NDllType.Unmanaged))
							{
								IntPtr ptr = LoadUnmanaged(path);
								if (ptr != IntPtr.Zero)
								{
									li = GetLibraryInfoForUnmanagedHelper(path, ptr);
									// Only successful loads are tracked for FreeLibrary.
									iptrs.Add(ptr);
								}
								else
								{
									li = new NDllInformation(path, NDllType.Unmanaged);
									li.Error.Add("failed to load unmanaged dll");
								}
							}
							else
							{
								li = new NDllInformation(path, NDllType.Unmanaged);
							}
							li.FileVersionInfo = fvi;
							li.CreationTime = creationTime;
							infos.Add(li);
						}
						catch
						{
						}
					}
				}

				return infos.ToArray();
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (iptrs.Count > 0)
				{
					foreach (IntPtr ptr in iptrs)
					{
						UnloadUnmanaged(ptr);
					}
				}
			}
		}

		/// <summary>
		/// Temporarily switches the current directory to the DLL's folder so the loader finds
		/// dependencies stored beside it. The directory and the error mode are restored in finally,
		/// even on failure; returns zero when the load throws.
		/// </summary>
		private static IntPtr LoadUnmanaged(string path)
		{
			uint oldError = 0;

			string prevDir = Environment.CurrentDirectory;
			try
			{
				oldError = NativeMethods.SetErrorMode(NativeMethods.ErrorModes.SemFailCriticalErrors | NativeMethods.ErrorModes.SemNoOpenFileErrorBox);
				Environment.CurrentDirectory = Path.GetDirectoryName(path);
				return NativeMethods.LoadLibrary(path);
			}
			catch
			{
				return IntPtr.Zero;
			}
			finally
			{
				NativeMethods.SetErrorMode((NativeMethods.ErrorModes)oldError);
				Environment.CurrentDirectory = prevDir;
			}
		}

		/// <summary>
		/// Zero handles are ignored, and FreeLibrary errors are swallowed.
		/// </summary>
		private static void UnloadUnmanaged(IntPtr pDll)
		{
			try
			{
				if (pDll == IntPtr.Zero)
				{
					return;
				}

				NativeMethods.FreeLibrary(pDll);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Repeats the export scan of GetInfoFunctionExistsUnmanaged but records each failure in
		/// Error. It then calls every matching export through the loaded handle ptr and wraps each
		/// returned handle with NModule.FromHandle.
		/// </summary>
		private static NDllInformation GetLibraryInfoForUnmanagedHelper(string path, IntPtr ptr)
		{
			NDllInformation result = new NDllInformation(path, NDllType.Unmanaged);

			List<ModuleInfo> infos = new List<ModuleInfo>();

			if (ptr == IntPtr.Zero)
			{
				result.Error.Add("failed to load unmanaged dll");
				return result;
			}

			try
			{
				string name = Path.GetFileNameWithoutExtension(path);

				//check is the file a 64 bit dll
				bool is64bit = false;
				string[] exports = GetDllExports(path, ref is64bit);
				if (is64bit && (!IsComputer64()))
				{
					result.Error.Add("this program or computer is not x64 system, error while trying to load x64 file");
					return result;
				}

				if (exports == null || exports.Length == 0)
				{
					result.Error.Add("there are no exports in an unmanaged dll");
					return result;
				}

				List<string> calls = new List<string>();

				string s = String.Format("{0}ModuleOf", name);
				for (int i = 0; i < exports.Length; i++)
				{
					if (exports[i].EndsWith(s))
					{
						calls.Add(exports[i]);
					}
				}

				if (calls.Count == 0)
				{
					result.Error.Add("failed to find ModuleOf function to call");
					return result;
				}

				// An export whose address is not found is skipped without an error entry; a call
				// that throws records an error, and the loop goes on to the next export.
				for (int i = 0; i < calls.Count; i++)
				{
					IntPtr iptr = NativeMethods.GetProcAddress(ptr, calls[i]);
					if (iptr != IntPtr.Zero)
					{
						try
						{
							var moduleOf = (NModuleModuleOf)Marshal.GetDelegateForFunctionPointer(iptr, typeof(NModuleModuleOf));
							NModule module = NModule.FromHandle(moduleOf());
							infos.Add(new ModuleInfo(module));
						}
						catch (Exception e)
						{
							result.Error.Add("exception while calling ModuleOf function. Reason: " + e.Message);
						}
					}
				}
			}
			catch (Exception e)
			{
				result.Error.Add("exception while calling the function. Details: " + e.Message);
			}

			result.ModuleInfos = infos.ToArray();
			return result;
		}

		/// <summary>
		/// is64Bits is set only after the export names are read, so if reading them throws, the
		/// value stays as passed in.
		/// </summary>
		private static string[] GetDllExports(string path, ref bool is64Bits)
		{
			using (PeFile file = new PeFile(path))
			{
				string[] names = file.GetExportedNames();
				is64Bits = file.IsPe32Plus();
				return names;
			}
		}
		#endregion

		#region Private delegates

		/// <summary>
		/// StdCall matches the Win32 API, while the ModuleOf delegate uses the default platform
		/// convention.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		private delegate IntPtr ChangeWindowMessageFilter(uint message, uint dwFlag);
		private delegate IntPtr NModuleModuleOf();
		#endregion
	}

	//*****************************************************************************

	public class Utilities
	{
		#region Public static methods

		public static void ShowError(string format, params object[] args)
		{
			ShowError(String.Format(format, args));
		}

		/// <summary>
		/// Only errors are also written to the log; warnings, information and questions are not.
		/// </summary>
		public static void ShowError(string message)
		{
			MessageBox.Show(null, message, GetCurrentApplicationName() + " - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			WriteToLog(message);
		}

		public static void ShowWarning(string format, params object[] args)
		{
			ShowWarning(String.Format(format, args));
		}

		public static void ShowWarning(string message)
		{
			MessageBox.Show(null, message, GetCurrentApplicationName() + " - Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void ShowInformation(string format, params object[] args)
		{
			ShowInformation(String.Format(format, args));
		}

		public static void ShowInformation(string message)
		{
			MessageBox.Show(null, message, GetCurrentApplicationName() + " - Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static bool ShowQuestion(string format, params object[] args)
		{
			return ShowQuestion(String.Format(format, args));
		}

		/// <summary>
		/// True only when the user picks Yes.
		/// </summary>
		public static bool ShowQuestion(string message)
		{
			if (DialogResult.Yes == MessageBox.Show(null, message, GetCurrentApplicationName() + " - Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Uses the entry assembly, the running program, whereas GetCurrentApplicationName and
		/// GetCurrentApplicationVersion read the assembly holding this code, so the two can differ
		/// when this code sits in a library.
		/// </summary>
		public static string GetCurrentApplicationFilePath()
		{
			return Assembly.GetEntryAssembly().Location;
		}

		public static string GetCurrentApplicationLocation()
		{
			// The trailing separator lets callers append a file name directly.
			return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar;
		}

		public static string GetCurrentApplicationName()
		{
			return Assembly.GetExecutingAssembly().GetName().Name;
		}

		public static Version GetCurrentApplicationVersion()
		{
			return Assembly.GetExecutingAssembly().GetName().Version;
		}

		/// <summary>
		/// Calls Application.Exit when a message loop is running; otherwise it ends the process
		/// with exit code 0.
		/// </summary>
		public static void ExitApplication()
		{
			if (Application.MessageLoop)
			{
				// WinForms app
				Application.Exit();
			}
			else
			{
				// Console app
				Environment.Exit(0);
			}
		}

		/// <summary>
		/// The epoch value has Kind Unspecified, so results are marked neither UTC nor local.
		/// Example: 86400 gives exactly one day past the epoch.
		/// </summary>
		public static DateTime ConvertFromUnixTimestamp(double timestamp)
		{
			DateTime offset = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			return offset.AddSeconds(timestamp);
		}

		/// <summary>
		/// Floor drops fractions: 1.9 seconds after the epoch gives 1, and 0.5 seconds before it
		/// gives -1.
		/// </summary>
		public static double ConvertToUnixTimestamp(DateTime date)
		{
			DateTime offset = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			return Math.Floor((date - offset).TotalSeconds);
		}

		/// <summary>
		/// Creates both levels, LocalApplicationData\&lt;fixed folder&gt;\&lt;application name&gt;,
		/// when missing and returns the inner path.
		/// </summary>
		public static string GetPathToSafeFolder()
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Briradex");
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			path = Path.Combine(path, GetCurrentApplicationName());
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		/// <summary>
		/// With LogDestination "Logs" this is "&lt;app dir&gt;\Logs"; if creating that folder
		/// fails, the application folder is used instead. Slashes are converted to backslashes.
		/// </summary>
		public static string LogPath
		{
			get
			{
				string result;

				if (LogDestination.Length > 0)
				{
					result = Path.Combine(GetCurrentApplicationLocation(), LogDestination);
					try
					{
						if (!Directory.Exists(result))
						{
							Directory.CreateDirectory(result);
						}
					}
					catch
					{
						result = GetCurrentApplicationLocation();
					}
				}
				else
				{
					result = GetCurrentApplicationLocation();
				}
				return result.Replace('/', '\\');
			}
		}

		public static string WriteToLog(string format, params object[] args)
		{
			return WriteToLog(String.Format(format, args));
		}

		/// <summary>
		/// Appends a timestamped line to a daily file; the name pattern becomes
		/// "&lt;name&gt;_yyyy_MM_dd.log", because dashes and spaces anywhere in the name, including
		/// the application name, turn into underscores. IO failures are ignored, and the input is
		/// returned either way.
		/// </summary>
		public static string WriteToLog(string str)
		{
			try
			{
				string destination = LogPath;
				string file_name = String.Format("{0}_{1}.{2}", GetCurrentApplicationName(), DateTime.Now.ToString(@"yyyy-MM-dd"), LogExtension).Replace('-', '_').Replace(' ', '_');
				string path = Path.Combine(destination, file_name).Replace('/', '\\');

				using (StreamWriter outfile = new StreamWriter(path, true))
				{
					DateTime date = System.DateTime.Now;
					outfile.WriteLine(String.Format("{0} - {1}", date.ToString(@"yyyy-MM-dd HH:mm:ss"), str));
				}
			}
			catch
			{
			}
			return str;
		}

		/// <summary>
		/// Reads only today's file, named as in WriteToLog; returns an empty string when it is
		/// missing or unreadable.
		/// </summary>
		public static string ReadLog()
		{
			string result = String.Empty;
			try
			{
				string destination = LogPath;
				string file_name = String.Format("{0}_{1}.{2}", GetCurrentApplicationName(), DateTime.Now.ToString(@"yyyy-MM-dd"), LogExtension).Replace('-', '_').Replace(' ', '_');
				string path = Path.Combine(destination, file_name).Replace('/', '\\');

				if (File.Exists(path))
				{
					using (StreamReader outfile = new StreamReader(path))
					{
						result = outfile.ReadToEnd();
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Downloads a response body from a fixed remote service and parses it as an IP address.
		/// Returns null when the download fails; text that is not an address makes IPAddress.Parse
		/// throw to the caller.
		/// </summary>
		public static IPAddress GetMyIp()
		{
			WebClient wc = new WebClient();
			UTF8Encoding utf8 = new UTF8Encoding();
			string requestHtml;

			try
			{
				requestHtml = utf8.GetString(wc.DownloadData("http://www.whatismyip.com/automation/n09230945.asp"));
			}
			catch
			{
				return null;
			}

			return IPAddress.Parse(requestHtml);
		}

		/// <summary>
		/// Walks the tree iteratively with an explicit stack instead of recursion. The base
		/// folder's files come first, and subfolders are visited with the last-listed first.
		/// Directory access errors propagate.
		/// </summary>
		public static string[] GetAllFileNames(string baseDir, string pattern)
		{
			List<string> result = new List<string>();
			Stack<string> dirStack = new Stack<string>();

			dirStack.Push(baseDir);
			while (dirStack.Count > 0)
			{
				string s = dirStack.Pop();

				result.AddRange(Directory.GetFiles(s, pattern));
				foreach (string d in Directory.GetDirectories(s))
				{
					dirStack.Push(d);
				}
			}

			return result.ToArray();
		}

		#endregion

		#region Private constants

		/// <summary>
		/// Used by WriteToLog and ReadLog to build the daily file name and by LogPath to pick the
		/// folder.
		/// </summary>
		private const string LogExtension = "log";
		private const string LogDestination = "Logs"; //empty string for current location
		#endregion
	}
}
