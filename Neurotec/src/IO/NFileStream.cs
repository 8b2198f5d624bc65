/*
 * Native NCore file stream that opens a path, or wraps an existing OS file handle, with the
 * standard FileMode, FileAccess and FileShare values. Each public constructor hands its arguments
 * to a matching static Create overload; that overload makes the NCore call, checks the result and
 * returns the handle, which the NStream base class takes over. The path overloads wrap the path in
 * an NStringWrapper that is disposed once the native call returns. OSHandle reads the underlying
 * OS handle back from the native object.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.IO
{
	public sealed class NFileStream : NStream
	{
		[DllImport("NCore")]
		private static extern int NFileStreamTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NFileStreamCreateN(HNString hPath, System.IO.FileMode mode, out HNObject hStream);

		[DllImport("NCore")]
		private static extern int NFileStreamCreateWithAccessN(HNString hPath, System.IO.FileMode mode, System.IO.FileAccess access, out HNObject hStream);

		[DllImport("NCore")]
		private static extern int NFileStreamCreateWithAccessAndShareN(HNString path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share, out HNObject hStream);

		[DllImport("NCore")]
		private static extern int NFileStreamCreateWithAccessShareAndBufferSizeN(HNString path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share, nuint bufferSize, out HNObject hStream);

		[DllImport("NCore")]
		private static extern int NFileStreamCreateFromOSHandle(IntPtr handle, bool ownsHandle, System.IO.FileAccess access, out HNObject hStream);

		[DllImport("NCore")]
		private static extern int NFileStreamCreateFromOSHandleWithBufferSize(IntPtr handle, bool ownsHandle, System.IO.FileAccess access, nuint bufferSize, out HNObject hStream);

		[DllImport("NCore")]
		private static extern int NFileStreamGetOSHandle(HNObject handle, out IntPtr pHandle);

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFileStreamTypeOf, true);
			}
		}

		static NFileStream()
		{
			// The factory lets a native handle of this type be wrapped as an NFileStream through
			// the private constructor.
			NTypeMap.Add(NFileStreamTypeOf, typeof(NFileStream), h => new NFileStream(h));
		}

		#region Private constructors

		/// <summary>
		/// Overloads differ only in which native create function they call; the handle is returned
		/// after the wrapper is disposed, so the path string need not outlive the call.
		/// </summary>
		private static HNObject Create(string path, System.IO.FileMode mode)
		{
			HNObject handle;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileStreamCreateN(pPath, mode, out handle));
			}

			return handle;
		}

		private static HNObject Create(string path, System.IO.FileMode mode, System.IO.FileAccess access)
		{
			HNObject handle;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileStreamCreateWithAccessN(pPath, mode, access, out handle));
			}

			return handle;
		}

		private static HNObject Create(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
		{
			HNObject handle;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileStreamCreateWithAccessAndShareN(pPath, mode, access, share, out handle));
			}

			return handle;
		}

		private static HNObject Create(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share, int bufferSize)
		{
			// The check comes before the cast to nuint, because a negative value such as -1 would
			// otherwise become a very large unsigned buffer size.
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			HNObject handle;
			using (var pPath = new NStringWrapper(path))
			{
				NResult.Check(NFileStreamCreateWithAccessShareAndBufferSizeN(pPath, mode, access, share, (nuint)bufferSize, out handle));
			}

			return handle;
		}

		/// <summary>
		/// No path wrapper is needed here; the raw handle and the ownership flag go straight to the
		/// native call.
		/// </summary>
		private static HNObject Create(IntPtr handle, bool ownsHandle, System.IO.FileAccess access)
		{
			HNObject hStream;
			NResult.Check(NFileStreamCreateFromOSHandle(handle, ownsHandle, access, out hStream));
			return hStream;
		}

		private static HNObject Create(IntPtr handle, bool ownsHandle, System.IO.FileAccess access, int bufferSize)
		{
			// Same negative check as the path overload, done for the same reason before the nuint
			// cast.
			if (bufferSize < 0) throw new ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");

			HNObject hStream;
			NResult.Check(NFileStreamCreateFromOSHandleWithBufferSize(handle, ownsHandle, access, (nuint)bufferSize, out hStream));
			return hStream;
		}

		#endregion

		private NFileStream(HNObject handle)
			: base(handle)
		{
		}

		#region Public constructors

		public NFileStream(string path, System.IO.FileMode mode)
			: base(Create(path, mode))
		{
		}

		public NFileStream(string path, System.IO.FileMode mode, System.IO.FileAccess access)
			: base(Create(path, mode, access))
		{
		}

		public NFileStream(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share)
			: base(Create(path, mode, access, share))
		{
		}

		public NFileStream(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share, int bufferSize)
			: base(Create(path, mode, access, share, bufferSize))
		{
		}

		/// <summary>
		/// Without an ownsHandle argument the stream is created owning the handle, the same as
		/// passing true.
		/// </summary>
		public NFileStream(IntPtr handle, System.IO.FileAccess access)
			: base(Create(handle, true, access))
		{
		}

		/// <summary>
		/// Defaults ownsHandle to true as well, and adds the buffer size, which must not be
		/// negative.
		/// </summary>
		public NFileStream(IntPtr handle, System.IO.FileAccess access, int bufferSize)
			: base(Create(handle, true, access, bufferSize))
		{
		}

		public NFileStream(IntPtr handle, bool ownsHandle, System.IO.FileAccess access)
			: base(Create(handle, ownsHandle, access))
		{
		}

		public NFileStream(IntPtr handle, bool ownsHandle, System.IO.FileAccess access, int bufferSize)
			: base(Create(handle, ownsHandle, access, bufferSize))
		{
		}

		#endregion

		/// <summary>
		/// Each read makes a fresh native call on this stream's SafeHandle instead of returning a
		/// cached value.
		/// </summary>
		public IntPtr OSHandle
		{
			get
			{
				IntPtr handle;
				NResult.Check(NFileStreamGetOSHandle(SafeHandle, out handle));
				return handle;
			}
		}
	}
}
