/*
 * Shared declarations: revision constants, enums for component validity, DLL kind and product
 * kind, and kernel32 imports for setting the process error mode and loading libraries and their
 * exports by name.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
    internal static class RevisionInfo
	{
		public const int  Revision = 260;
		public const string  VersionString = "260";
	}

    public enum NIsValid
    {
        // Indicates that the component is valid.
        Valid = 0,
        // Indicates that the component is invalid.
        Invalid = 1,
        // Indicates that the state of the component is not defined.
        NotDefined = 2
	}

    namespace LicenseCommon
    {
        public enum NDllType
        {
		    Managed = 0,
		    Unmanaged = 1,
		    NotDll = 2
	    }

        internal static class NativeMethods
        {
            /// <summary>
            /// Flag values combine with bitwise OR; for example, SemFailCriticalErrors |
            /// SemNoOpenFileErrorBox gives 0x8001. SystemDefault (0) sets no flags.
            /// </summary>
            [Flags]
            public enum ErrorModes : uint
            {
                SystemDefault = 0,
                SemFailCriticalErrors = 0x0001,
                SemNoAlignmentFaultExcept = 0x0004,
                SemNogpFaultErrorBox = 0x0002,
                SemNoOpenFileErrorBox = 0x8000,
            }

            [DllImport("kernel32.dll")]
            public static extern uint SetErrorMode(ErrorModes uMode);

            /// <summary>
            /// Returns IntPtr.Zero when the library cannot be loaded; a non-zero handle can be
            /// passed to GetProcAddress and later released with FreeLibrary.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern IntPtr LoadLibrary(string dllToLoad);

            [DllImport("kernel32.dll")]
            public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

            [DllImport("kernel32.dll")]
            public static extern bool FreeLibrary(IntPtr hModule);

            [DllImport("kernel32.dll")]
            public static extern int GetLastError();
        }

    }

    /// <summary>
    /// Only Other is numbered explicitly, so the members after it take consecutive values 1 through
    /// 10 in declaration order, and reordering them changes their numbers.
    /// </summary>
    public enum NProductType
    {
        Other = 0,
        VeriLook,
        VeriFinger,
        VeriEye,
        MegaMatcher,
        SentiSight,
        VeriPalm,
        Face,
        Fingerprint,
        Palmprint,
        Iris,
    };
    
}
