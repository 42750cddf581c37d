// Stand-in for NResult, NCore and NBuffer of the vendor SDK's managed core (Neurotec.dll):
// result checks, UTF-16 string buffers handed to native calls and the core's native module.
using System;
using System.Runtime.InteropServices;
using Neurotec.IO;

namespace Neurotec
{
	public static class NResult
	{
		/// <summary>
		/// A negative result is an error code and becomes an exception; any other value is
		/// handed back.
		/// </summary>
		public static int Check(int result)
		{
			if (result >= 0)
				return result;
			switch (result)
			{
				case -2:
					throw new ArgumentException(string.Format("Invalid argument (error {0})", result));
				case -3:
					throw new InvalidOperationException(string.Format("Operation is not permitted: not activated (error {0})", result));
				default:
					throw new Exception(string.Format("Native call failed (error {0})", result));
			}
		}
	}

	public static class NCore
	{
		[DllImport("NCore", EntryPoint = "NCoreModuleOf")]
		private static extern IntPtr NCoreModuleOf();

		/// <summary>
		/// The native core module, as the native library describes it.
		/// </summary>
		public static readonly NModule NativeModule = NModule.FromHandle(NCoreModuleOf());

		/// <summary>
		/// An empty buffer with room for length characters and the terminating zero.
		/// </summary>
		public static NBuffer GetNativeString(int length)
		{
			return new NBuffer(length + 1);
		}

		public static NBuffer GetNativeString(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			NBuffer buffer = new NBuffer(value.Length + 1);
			Marshal.Copy(value.ToCharArray(), 0, buffer.Ptr, value.Length);
			return buffer;
		}

		/// <summary>
		/// Reads up to the terminating zero, at most maxLength characters.
		/// </summary>
		public static string GetStringFromNative(NBuffer buffer, int maxLength)
		{
			int limit = Math.Min(maxLength, buffer.Count);
			int length = 0;
			while (length < limit && Marshal.ReadInt16(buffer.Ptr, length * 2) != 0)
				length++;
			return Marshal.PtrToStringUni(buffer.Ptr, length);
		}

		public static NBuffer GetNativeStringWithCheck(int length)
		{
			return GetNativeString(NResult.Check(length));
		}

		public static string GetStringFromNativeWithCheck(int length, NBuffer buffer)
		{
			return GetStringFromNative(buffer, NResult.Check(length));
		}
	}
}

namespace Neurotec.IO
{
	/// <summary>
	/// Unmanaged memory for Count UTF-16 characters, zero-filled.
	/// </summary>
	public sealed class NBuffer : IDisposable
	{
		public NBuffer(int count)
		{
			Count = count;
			Ptr = Marshal.AllocHGlobal(count * 2);
			for (int i = 0; i < count; i++)
				Marshal.WriteInt16(Ptr, i * 2, 0);
		}

		public IntPtr Ptr { get; private set; }

		public int Count { get; private set; }

		public void Dispose()
		{
			if (Ptr != IntPtr.Zero)
				Marshal.FreeHGlobal(Ptr);
			Ptr = IntPtr.Zero;
		}
	}
}
