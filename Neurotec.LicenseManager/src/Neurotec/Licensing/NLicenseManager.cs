/*
 * Exposes the native license manager library as static methods for serial and license generation,
 * license counts and data, product ids and names, and dongle enumeration. Each method marshals
 * inputs into NBuffer objects or out parameters, calls the native entry point and passes the
 * returned status to NResult.Check. Strings of unknown size are read in two calls, the first with
 * no buffer. Dongles returned by FindFirstDongle and FindNextDongle are kept in the shared
 * DongleList, which the next FindFirstDongle call disposes and empties.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

using Neurotec.IO;
using System.Runtime.CompilerServices;

namespace Neurotec.Licensing
{
	public static class NLicenseManager
	{
		#region Native methods

		#region NLicense

		[DllImport(DllName, CharSet = CharSet.Unicode, EntryPoint = "NLicManGetInfo")]
		private static extern int NLicManGetInfo(IntPtr pValue);

		[DllImport(DllName, CharSet = CharSet.Unicode, EntryPoint = "NLicManGenerateSerial")]
		private static extern int NLicManGenerateSerial(uint productId, int serialNumber, out int distributorId, IntPtr value, int snBufLength);

		[DllImport(DllName, CharSet = CharSet.Unicode, EntryPoint = "NLicManGenerateLicense")]
		private static extern int NLicManGenerateLicense(IntPtr id, out int serialNumber, out uint productId, IntPtr value, int licBufLength);

		[DllImport(DllName, EntryPoint = "NLicManGetLicenseCountEx")]
		private static extern int NLicManGetLicenseCountEx(uint product, NLicenseType licenseType, out int count);

		[DllImport(DllName, CharSet = CharSet.Unicode, EntryPoint = "NLicManGetLicenseData")]
		private static extern int NLicManGetLicenseData(IntPtr id, out int serialNumber, out uint productId, out int distributorId);

		[DllImport(DllName, EntryPoint = "NLicManFindFirstDongle")]
		private static extern int NLicManFindFirstDongle(out IntPtr hDongle);

		[DllImport(DllName, EntryPoint = "NLicManFindNextDongle")]
		private static extern int NLicManFindNextDongle(out IntPtr hDongle);

		[DllImport(DllName, EntryPoint = "NLicManGetProductIds")]
		private static extern int NLicManGetProductIds([Out] uint[] productIds);

		[DllImport(DllName, EntryPoint = "NLicManIsLicenseTypeSupported")]
		private static extern int NLicManIsLicenseTypeSupported(uint productId, NLicenseType licenseType, out bool isSupported);

		[DllImport(DllName, CharSet = CharSet.Unicode, EntryPoint = "NLicManGetShortProductNameEx")]
		private static extern int NLicManGetShortProductNameEx(uint productId, NLicenseType licenseType, IntPtr value, int valueSize);

		[DllImport(DllName, CharSet = CharSet.Unicode, EntryPoint = "NLicManGetLongProductNameEx")]
		private static extern int NLicManGetLongProductNameEx(uint productId, NLicenseType licenseType, IntPtr value, int valueSize);

		#endregion

		#endregion

		#region Public static constants

		/// <summary>
		/// Library name used by every DllImport here and in NLicManDongle.
		/// </summary>
		public const string DllName = "NLicenseManager";

		#endregion

		#region Private static constants

		/// <summary>
		/// Fixed buffer sizes for GenerateSerial and GenerateLicense, which unlike the product name
		/// methods do not ask the native side for a size first.
		/// </summary>
		private const int MaxSerialLength = 39;
		private const int MaxLicenseLength = 6400;

		#endregion

		#region Public static methods

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(new NLibraryGetInfo(NLicManGetInfo));
		}

		public static string GenerateSerial(uint productId, int sequenceNumber, out int distributorId)
		{
			using (NBuffer buffer = NCore.GetNativeString(MaxSerialLength))
			{
				// The buffer's Count is passed as the length limit; the same native call also sets
				// distributorId.
				NResult.Check(NLicManGenerateSerial(productId, sequenceNumber, out distributorId, buffer.Ptr, buffer.Count));
				// Reading is bounded by MaxSerialLength, and the using block disposes the buffer
				// after the string is built.
				return NCore.GetStringFromNative(buffer, MaxSerialLength);
			}
		}

		public static string GenerateLicense(string id, out int sequenceNumber, out uint productId)
		{
			// The id is copied into its own native buffer; the nested using blocks dispose the
			// output buffer first, then wId.
			using (NBuffer wId = NCore.GetNativeString(id))
			{
				using (NBuffer buffer = NCore.GetNativeString(MaxLicenseLength))
				{
					// One native call writes the license into buffer and sets sequenceNumber and
					// productId from the id.
					NResult.Check(NLicManGenerateLicense(wId.Ptr, out sequenceNumber, out productId, buffer.Ptr, buffer.Count));
					return NCore.GetStringFromNative(buffer, MaxLicenseLength);
				}
			}
		}

		[Obsolete("Use GetLicenseCount(uint, NLicenseType) instead.")]
		public static int GetLicenseCount(uint productId)
		{
			// Keeps old callers working by fixing the license type to SingleComputer (0).
			return GetLicenseCount(productId, NLicenseType.SingleComputer);
		}

		public static int GetLicenseCount(uint productId, NLicenseType licenseType)
		{
			int count;
			NResult.Check(NLicManGetLicenseCountEx(productId, licenseType, out count));
			return count;
		}

		public static void GetLicenseData(string id, out int sequenceNumber, out uint productId, out int distributorId)
		{
			using (NBuffer wId = NCore.GetNativeString(id))
			{
				// Fills all three out values from the id in one call; wId stays alive until the
				// call returns.
				NResult.Check(NLicManGetLicenseData(wId.Ptr, out sequenceNumber, out productId, out distributorId));
			}
		}

		public static uint[] GetProductIds()
		{
			// With a null array the native call's return value is used as the product count; it
			// goes through NResult.Check and then sizes the array, so a return of 3 gives a
			// three-element array for the second call to fill.
			int count = NLicManGetProductIds(null);
			NResult.Check(count);

			uint[] productIds = new uint[count];
			NResult.Check(NLicManGetProductIds(productIds));
			return productIds;
		}

		public static bool IsLicenseTypeSupported(uint productId, NLicenseType licenseType)
		{
			bool isSupported;
			NResult.Check(NLicManIsLicenseTypeSupported(productId, licenseType, out isSupported));
			return isSupported;
		}

		[Obsolete("Use GetShortProductName(uint, NLicenseType) instead.")]
		public static string GetShortProductName(uint productId)
		{
			return GetShortProductName(productId, NLicenseType.SingleComputer);
		}

		public static string GetShortProductName(uint productId, NLicenseType licenseType)
		{
			// With IntPtr.Zero and size 0 the first native call's return value sizes the buffer
			// through GetNativeStringWithCheck; the second call fills it, and its result is
			// checked while the string is read.
			using (NBuffer buffer = NCore.GetNativeStringWithCheck(NLicManGetShortProductNameEx(productId, licenseType, IntPtr.Zero, 0)))
			{
				return NCore.GetStringFromNativeWithCheck(NLicManGetShortProductNameEx(productId, licenseType, buffer.Ptr, buffer.Count), buffer);
			}
		}

		[Obsolete("Use GetLongProductName(uint, NLicenseType) instead.")]
		public static string GetLongProductName(uint productId)
		{
			return GetLongProductName(productId, NLicenseType.SingleComputer);
		}

		public static string GetLongProductName(uint productId, NLicenseType licenseType)
		{
			// Same two-call sizing as GetShortProductName, applied to the long name.
			using (NBuffer buffer = NCore.GetNativeStringWithCheck(NLicManGetLongProductNameEx(productId, licenseType, IntPtr.Zero, 0)))
			{
				return NCore.GetStringFromNativeWithCheck(NLicManGetLongProductNameEx(productId, licenseType, buffer.Ptr, buffer.Count), buffer);
			}
		}

		public static NLicManDongle FindFirstDongle()
		{
			// Starting a new enumeration disposes every dongle from the previous one, so objects
			// returned earlier must not be used after this call.
			foreach (NLicManDongle dongle in DongleList)
				dongle.Dispose();
			DongleList.Clear();
			IntPtr handle;
			NResult.Check(NLicManFindFirstDongle(out handle));
			// A zero handle yields null, and nothing is added to DongleList.
			if (handle == IntPtr.Zero)
				return null;
			NLicManDongle nLicManDongle;
			try
			{
				nLicManDongle = NLicManDongle.FromHandle(handle);
			}
			catch
			{
				// If wrapping throws, no wrapper holds the handle, so it is freed here before the
				// exception is rethrown.
				NObject.Free(handle);
				throw;
			}
			// Tracking the wrapper lets the next FindFirstDongle dispose it.
			DongleList.Add(nLicManDongle);
			return nLicManDongle;
		}

		public static NLicManDongle FindNextDongle()
		{
			IntPtr handle;
			// Unlike FindFirstDongle, this leaves earlier dongles in DongleList, so all dongles of
			// one enumeration stay tracked together.
			NResult.Check(NLicManFindNextDongle(out handle));
			if (handle == IntPtr.Zero)
				return null;
			NLicManDongle nLicManDongle;
			try
			{
				nLicManDongle = NLicManDongle.FromHandle(handle);
			}
			catch
			{
				NObject.Free(handle);
				throw;
			}
			DongleList.Add(nLicManDongle);
			return nLicManDongle;
		}

		#endregion

		#region Private static fields

		/// <summary>
		/// Shared by both find methods; it holds only NLicManDongle objects and is emptied only by
		/// FindFirstDongle.
		/// </summary>
		private static readonly ArrayList DongleList = new ArrayList();

		#endregion
	}
}
