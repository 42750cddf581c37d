// Stand-in for NLibraryInfo and NModule of the vendor SDK's managed core (Neurotec.dll): the
// information a native library reports about itself, read from the structure it fills.
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public delegate int NLibraryGetInfo(IntPtr pValue);

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NLibraryInfoData
	{
		public int VersionMajor;
		public int VersionMinor;
		public int VersionBuild;
		public int VersionRevision;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Title;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Product;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Company;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Copyright;
		/// <summary>
		/// Read by NModule only, after the library part.
		/// </summary>
		public NModuleOptions Options;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Activated;
	}

	public class NLibraryInfo
	{
		internal NLibraryInfo(NLibraryInfoData data)
		{
			Title = data.Title;
			Product = data.Product;
			Company = data.Company;
			Copyright = data.Copyright;
			Version = new Version(data.VersionMajor, data.VersionMinor, data.VersionBuild, data.VersionRevision);
		}

		public string Title { get; private set; }
		public string Product { get; private set; }
		public string Company { get; private set; }
		public string Copyright { get; private set; }
		public Version Version { get; private set; }

		public static NLibraryInfo Retrieve(NLibraryGetInfo getInfo)
		{
			IntPtr pValue = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NLibraryInfoData)));
			try
			{
				NResult.Check(getInfo(pValue));
				return new NLibraryInfo((NLibraryInfoData)Marshal.PtrToStructure(pValue, typeof(NLibraryInfoData)));
			}
			finally
			{
				Marshal.FreeHGlobal(pValue);
			}
		}
	}

	[Flags]
	public enum NModuleOptions
	{
		None = 0,
		Debug = 1,
	}

	/// <summary>
	/// A module described by the structure behind its handle, as a ModuleOf function hands it.
	/// </summary>
	public sealed class NModule : NLibraryInfo
	{
		private NModule(NLibraryInfoData data)
			: base(data)
		{
			Options = data.Options;
			Activated = data.Activated;
		}

		public NModuleOptions Options { get; private set; }
		public string Activated { get; private set; }

		public static NModule FromHandle(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;
			return new NModule((NLibraryInfoData)Marshal.PtrToStructure(handle, typeof(NLibraryInfoData)));
		}
	}
}
