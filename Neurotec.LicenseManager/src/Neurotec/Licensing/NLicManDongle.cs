/*
 * Wraps a native dongle handle as an NObject and reads its distributor id, hardware id and license
 * counts through native calls. Instances come only from FromHandle, which returns null for a zero
 * handle. Each property read calls into the library again instead of caching, and passes the
 * native status to NResult.Check before returning the out value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Licensing
{
	public sealed class NLicManDongle : NObject
	{
		#region Native methods

		[DllImport(NLicenseManager.DllName, EntryPoint = "NLicManDongleTypeOf")]
		private static extern IntPtr NLicManDongleTypeOf();

		[DllImport(NLicenseManager.DllName, EntryPoint = "NLicManDongleGetDistributorId")]
		private static extern int NLicManDongleGetDistributorId(IntPtr hDongle, out int distributorId);

		[DllImport(NLicenseManager.DllName, EntryPoint = "NLicManDongleGetHardwareId")]
		private static extern int NLicManDongleGetHardwareId(IntPtr hDongle, out uint hardwareId);

		[DllImport(NLicenseManager.DllName, EntryPoint = "NLicManDongleGetLicenseCountEx")]
		private static extern int NLicManDongleGetLicenseCountEx(IntPtr hDongle, uint productId, NLicenseType licenseType, out int count);

		#endregion

		/// <summary>
		/// The native type handle is fetched once when the class is initialized and passed to the
		/// base constructor of every instance.
		/// </summary>
		public static readonly NType NativeType = NType.FromHandle(NLicManDongleTypeOf());

		#region Object creation

		public static NLicManDongle FromHandle(IntPtr handle)
		{
			// Defaults to letting the wrapper take ownership of the handle.
			return FromHandle(handle, true);
		}

		public static NLicManDongle FromHandle(IntPtr handle, bool ownsHandle)
		{
			if (handle == IntPtr.Zero)
				return null;
			// The constructor never claims the handle itself; the claim happens only when
			// ownsHandle is true, so with false the wrapper does not own it.
			NLicManDongle dongle = new NLicManDongle(handle, false);
			if (ownsHandle)
				dongle.ClaimHandle();
			return dongle;
		}

		private NLicManDongle(IntPtr handle, bool claimHandle)
			: base(handle, NativeType.Handle, claimHandle)
		{
		}

		#endregion

		[Obsolete("Use GetLicenseCount(uint, NLicenseType) instead.")]
		public int GetLicenseCount(uint productId)
		{
			// Keeps old callers working by fixing the license type to SingleComputer (0).
			return GetLicenseCount(productId, NLicenseType.SingleComputer);
		}

		public int GetLicenseCount(uint productId, NLicenseType licenseType)
		{
			int count;
			// Counts licenses on this dongle for one product and license type; the status goes to
			// NResult.Check before count is returned.
			NResult.Check(NLicManDongleGetLicenseCountEx(Handle, productId, licenseType, out count));
			return count;
		}

		public int DistributorId
		{
			get
			{
				int distributorId;
				NResult.Check(NLicManDongleGetDistributorId(Handle, out distributorId));
				return distributorId;
			}
		}

		public uint HardwareId
		{
			get
			{
				uint hardwareId;
				NResult.Check(NLicManDongleGetHardwareId(Handle, out hardwareId));
				return hardwareId;
			}
		}

		#region Object

		public override string ToString()
		{
			// Reads the distributor id from the native side on every call, so the text can change
			// if the dongle's data does.
			return DistributorId.ToString();
		}

		#endregion
	}
}
