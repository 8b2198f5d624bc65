/*
 * Wraps a native NCore stream handle and exposes reading, writing, seeking, copying and length and
 * position control, each done by one native call whose status goes through NResult.Check. Managed
 * byte arrays are validated, then pinned for a single native read or write and released in a
 * finally block. Static members give the shared null stream, a synchronized wrapper and conversion
 * from a System.IO.Stream. AsStream goes the other way through the NStreamStream adapter, which
 * disposes this stream when it is itself disposed. Derived types such as NMemoryStream reach the
 * native handle through the protected constructor.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.IO
{
	public class NStream : NObject
	{
		#region Imports

		[DllImport("NCore")]
		private static extern int NStreamTypeOf(out Neurotec.Interop.HNObject hValue);

		[DllImport("NCore")]
		private static extern int NStreamSynchronized(Neurotec.Interop.HNObject hStream, out Neurotec.Interop.HNObject hValue);
		[DllImport("NCore")]
		private static extern int NStreamGetNull(out Neurotec.Interop.HNObject hValue);

		[DllImport("NCore")]
		private static extern int NStreamCopyTo(Neurotec.Interop.HNObject hStream, Neurotec.Interop.HNObject hDstStream);
		[DllImport("NCore")]
		private static extern int NStreamCopyToWithBufferSize(Neurotec.Interop.HNObject hStream, Neurotec.Interop.HNObject hDstStream,
			System.UIntPtr bufferSize);
		[DllImport("NCore")]
		private static extern int NStreamFlush(Neurotec.Interop.HNObject hStream);
		[DllImport("NCore")]
		private static extern int NStreamSetLength(Neurotec.Interop.HNObject hStream, long value);

		[DllImport("NCore")]
		private static extern int NStreamSeek(Neurotec.Interop.HNObject hStream, long offset, System.IO.SeekOrigin origin);
		[DllImport("NCore")]
		private static extern int NStreamReadByte(Neurotec.Interop.HNObject hStream, out int value);
		[DllImport("NCore")]
		private static extern int NStreamRead(Neurotec.Interop.HNObject hStream, System.IntPtr pBuffer, System.UIntPtr bufferSize,
			out System.UIntPtr sizeRead);
		[DllImport("NCore")]
		private static extern int NStreamReadN(Neurotec.Interop.HNObject hStream, Neurotec.Interop.HNObject hBuffer, out System.UIntPtr countRead);

		[DllImport("NCore")]
		private static extern int NStreamWriteByte(Neurotec.Interop.HNObject hStream, byte value);
		[DllImport("NCore")]
		private static extern int NStreamWrite(Neurotec.Interop.HNObject hStream, System.IntPtr pBuffer, System.UIntPtr bufferSize);
		[DllImport("NCore")]
		private static extern int NStreamWriteN(Neurotec.Interop.HNObject hStream, Neurotec.Interop.HNObject hBuffer);

		[DllImport("NCore")]
		private static extern int NStreamCanRead(Neurotec.Interop.HNObject hStream, out bool value);
		[DllImport("NCore")]
		private static extern int NStreamCanWrite(Neurotec.Interop.HNObject hStream, out bool value);
		[DllImport("NCore")]
		private static extern int NStreamCanSeek(Neurotec.Interop.HNObject hStream, out bool value);
		[DllImport("NCore")]
		private static extern int NStreamGetLength(Neurotec.Interop.HNObject hStream, out long value);
		[DllImport("NCore")]
		private static extern int NStreamGetPosition(Neurotec.Interop.HNObject hStream, out long value);
		[DllImport("NCore")]
		private static extern int NStreamSetPosition(Neurotec.Interop.HNObject hStream, long value);

		#endregion

		static NStream()
		{
			// Besides the NStream mapping and its factory, the call also names the derived stream
			// types and NIOTypes after the factory argument.
			NTypeMap.Add(new NObject.GetObjectPlain(NStreamTypeOf), typeof(NStream), h => new NStream(h),
				typeof(NFileStream), typeof(NMemoryStream), typeof(NBufferedStream), typeof(NCustomStream), typeof(NIOTypes));
		}

		public new static NType NativeType
		{
			get { return NObject.GetObject<NType>(NStreamTypeOf, true); }
		}

		public static NStream Null
		{
			get { return NObject.GetObject<NStream>(NStreamGetNull, true); }
		}

		public static NStream FromStream(System.IO.Stream stream)
		{
			if (stream == null)
				throw new System.ArgumentNullException("stream");
			// An NStreamStream already carries an NStream, so its native handle is duplicated and
			// wrapped directly instead of layering an NCustomStream over the adapter; any other
			// Stream goes through NCustomStream.
			var nstreamStream = stream as NStreamStream;
			return nstreamStream != null ? NObject.FromHandle<NStream>(nstreamStream.Stream.SafeHandle.Duplicate()) : new NCustomStream(stream);
		}

		public static NStream Synchronized(NStream stream)
		{
			if (stream == null)
				throw new System.ArgumentNullException("stream");
			Neurotec.Interop.HNObject h;
			Neurotec.NResult.Check(NStreamSynchronized(stream.SafeHandle, out h));
			// As in NMemoryStream.GetBuffer, the handle is disposed if wrapping fails so the
			// native reference is not left without an owner.
			try
			{
				return Neurotec.NObject.FromHandle<NStream>(h);
			}
			catch
			{
				h.Dispose();
				throw;
			}
		}

		protected NStream(Neurotec.Interop.HNObject handle)
			: base(handle)
		{
		}

		#region Public methods

		public void CopyTo(NStream dstStream)
		{
			if (dstStream == null)
				throw new System.ArgumentNullException("dstStream");
			Neurotec.NResult.Check(NStreamCopyTo(SafeHandle, dstStream.SafeHandle));
		}

		public void CopyTo(NStream dstStream, int bufferSize)
		{
			if (dstStream == null)
				throw new System.ArgumentNullException("dstStream");
			// Negative sizes are rejected here with a named argument exception; zero passes
			// through to the native copy unchanged.
			if (bufferSize < 0)
				throw new System.ArgumentOutOfRangeException("bufferSize", "bufferSize is less than zero");
			Neurotec.NResult.Check(NStreamCopyToWithBufferSize(SafeHandle, dstStream.SafeHandle, (System.UIntPtr)(checked((ulong)bufferSize))));
		}

		public void SetLength(long value)
		{
			Neurotec.NResult.Check(NStreamSetLength(SafeHandle, value));
		}

		public void Seek(long offset, System.IO.SeekOrigin origin)
		{
			Neurotec.NResult.Check(NStreamSeek(SafeHandle, offset, origin));
		}

		public int ReadByte()
		{
			int value;
			Neurotec.NResult.Check(NStreamReadByte(SafeHandle, out value));
			return value;
		}

		public void WriteByte(byte value)
		{
			Neurotec.NResult.Check(NStreamWriteByte(SafeHandle, value));
		}

		public int Read(NBuffer buffer)
		{
			if (buffer == null)
				throw new System.ArgumentNullException("buffer");
			System.UIntPtr countRead;
			Neurotec.NResult.Check(NStreamReadN(SafeHandle, buffer.SafeHandle, out countRead));
			return checked((int)(uint)countRead);
		}

		public int Read(byte[] buffer, int offset, int count)
		{
			// These checks run before pinning. With a 10-byte buffer, offset 8 and count 4 give 12
			// > 10 and throw ArgumentException, and the checked sum makes offset int.MaxValue with
			// count 1 throw OverflowException. A null buffer counts as length 0, so it fails here
			// whenever count is positive.
			if (offset < 0)
				throw new System.ArgumentOutOfRangeException("offset", "offset is less than zero");
			if (count < 0)
				throw new System.ArgumentOutOfRangeException("count", "count is less than zero");
			if (checked(offset + count) > (buffer == null ? 0 : buffer.Length))
				throw new System.ArgumentException("offset plus count is greater than buffer length");
			// A zero count returns before any pinning or native call, which also covers a null
			// buffer with offset and count both 0.
			if (count == 0)
				return 0;
			// Pinning stops the garbage collector from moving the array while native code writes
			// into it; the address plus offset is computed in 64-bit arithmetic, and the handle is
			// freed in the finally block even if the call throws.
			var bufferHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				System.UIntPtr sizeRead;
				Neurotec.NResult.Check(checked(NStreamRead(SafeHandle, (System.IntPtr)(((long)bufferHandle.AddrOfPinnedObject()) + offset), (System.UIntPtr)(ulong)count, out sizeRead)));
				// The int conversion of the byte count is checked, so a count beyond int.MaxValue
				// throws instead of wrapping.
				return checked((int)(uint)sizeRead);
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public void Write(NBuffer buffer)
		{
			if (buffer == null)
				throw new System.ArgumentNullException("buffer");
			Neurotec.NResult.Check(NStreamWriteN(SafeHandle, buffer.SafeHandle));
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			if (offset < 0)
				throw new System.ArgumentOutOfRangeException("offset", "offset is less than zero");
			if (count < 0)
				throw new System.ArgumentOutOfRangeException("count", "count is less than zero");
			if (checked(offset + count) > (buffer == null ? 0 : buffer.Length))
				throw new System.ArgumentException("offset plus count is greater than buffer length");
			if (count == 0)
				return;
			// Same pin-for-one-call pattern as Read, so native code reads from a fixed address for
			// the whole call.
			var bufferHandle = System.Runtime.InteropServices.GCHandle.Alloc(buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				Neurotec.NResult.Check(checked(NStreamWrite(SafeHandle, (System.IntPtr)(((long)bufferHandle.AddrOfPinnedObject()) + offset), (System.UIntPtr)(ulong)count)));
			}
			finally
			{
				bufferHandle.Free();
			}
		}

		public void Flush()
		{
			Neurotec.NResult.Check(NStreamFlush(SafeHandle));
		}

		/// <summary>
		/// The adapter takes ownership: disposing or closing the returned Stream disposes this
		/// NStream too.
		/// </summary>
		public System.IO.Stream AsStream()
		{
			return new NStreamStream(this);
		}
		#endregion

		#region Public properties

		public bool CanRead
		{
			get
			{
				// A closed handle reports false without a native call, so these capability checks
				// stay usable after the stream is disposed, as System.IO.Stream callers expect.
				if (SafeHandle.IsClosed)
					return false;
				bool value;
				Neurotec.NResult.Check(NStreamCanRead(SafeHandle, out value));
				return value;
			}
		}

		public bool CanWrite
		{
			get
			{
				if (SafeHandle.IsClosed)
					return false;
				bool value;
				Neurotec.NResult.Check(NStreamCanWrite(SafeHandle, out value));
				return value;
			}
		}

		public bool CanSeek
		{
			get
			{
				if (SafeHandle.IsClosed)
					return false;
				bool value;
				Neurotec.NResult.Check(NStreamCanSeek(SafeHandle, out value));
				return value;
			}
		}

		public long Length
		{
			get
			{
				// Unlike the Can properties, Length and Position have no closed-handle guard and
				// call native code directly.
				long value;
				Neurotec.NResult.Check(NStreamGetLength(SafeHandle, out value));
				return value;
			}
		}

		public long Position
		{
			get
			{
				long value;
				Neurotec.NResult.Check(NStreamGetPosition(SafeHandle, out value));
				return value;
			}
			set
			{
				Neurotec.NResult.Check(NStreamSetPosition(SafeHandle, value));
			}
		}
		#endregion
	}
}
