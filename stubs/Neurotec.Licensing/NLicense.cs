// Stand-in for NLicense of the vendor SDK's managed licensing assembly (Neurotec.Licensing.dll).
// It stands in for a licence server, so every licence asked for is refused.
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Licensing
{
	public static class NLicense
	{
		[DllImport("NLicensing", EntryPoint = "NLicensingModuleOf")]
		private static extern IntPtr NLicensingModuleOf();

		/// <summary>
		/// The native licensing module, as the native library describes it.
		/// </summary>
		public static readonly NModule NativeModule = NModule.FromHandle(NLicensingModuleOf());

		public static bool Obtain(string address, int timeout, string licenses)
		{
			if (address == null)
				throw new ArgumentNullException("address");
			if (licenses == null)
				throw new ArgumentNullException("licenses");
			return false;
		}

		/// <summary>
		/// Nothing is ever obtained, so there is nothing to give back.
		/// </summary>
		public static void Release(string licenses)
		{
			if (licenses == null)
				throw new ArgumentNullException("licenses");
		}
	}
}
