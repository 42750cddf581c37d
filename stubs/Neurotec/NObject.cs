// Stand-in for NObject and NType of the vendor SDK's managed core (Neurotec.dll): a wrapper
// over a native handle, freed through NCore when the wrapper owns it.
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public class NObject : IDisposable
	{
		[DllImport("NCore", EntryPoint = "NObjectFree")]
		private static extern void NObjectFree(IntPtr handle);

		private IntPtr _handle;
		private readonly IntPtr _typeHandle;
		private bool _ownsHandle;

		protected NObject(IntPtr handle, IntPtr typeHandle, bool claimHandle)
		{
			if (handle == IntPtr.Zero)
				throw new ArgumentNullException("handle");
			_handle = handle;
			_typeHandle = typeHandle;
			_ownsHandle = claimHandle;
		}

		public IntPtr Handle
		{
			get
			{
				if (_handle == IntPtr.Zero)
					throw new ObjectDisposedException(GetType().Name);
				return _handle;
			}
		}

		public void ClaimHandle()
		{
			_ownsHandle = true;
		}

		public void Dispose()
		{
			if (_ownsHandle && _handle != IntPtr.Zero)
				Free(_handle);
			_handle = IntPtr.Zero;
		}

		public static void Free(IntPtr handle)
		{
			if (handle != IntPtr.Zero)
				NObjectFree(handle);
		}
	}

	public sealed class NType
	{
		private NType(IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		public static NType FromHandle(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				throw new ArgumentNullException("handle");
			return new NType(handle);
		}
	}
}
