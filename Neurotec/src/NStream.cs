/*
 * Presents a native stream handle as a .NET Stream, and also exposes a managed Stream to native
 * code as a native custom stream. A handle-based instance forwards each Stream member to the
 * matching NStream export. A stream-based instance registers callbacks whose work runs on the
 * wrapped managed stream, moving bytes through a 1024-byte scratch array. Public members on both
 * kinds go through Handle, so calls on a stream-based instance pass through native code and come
 * back into the callbacks. Two ownership flags decide whether Dispose frees the handle and whether
 * the native close callback closes the managed stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Neurotec
{
	public class NStream : Stream
	{
		public static readonly NNativeType NativeType = new NNativeType(NStreamTypeOf());

		[DllImport("NCore", EntryPoint = "NStreamTypeOf")]
		private static extern IntPtr NStreamTypeOf();

		[DllImport("NCore", EntryPoint = "NStreamCanRead")]
		private static extern int NStreamCanRead(IntPtr hStream, out bool value);

		[DllImport("NCore", EntryPoint = "NStreamCanWrite")]
		private static extern int NStreamCanWrite(IntPtr hStream, out bool value);

		[DllImport("NCore", EntryPoint = "NStreamCanSeek")]
		private static extern int NStreamCanSeek(IntPtr hStream, out bool value);

		[DllImport("NCore", EntryPoint = "NStreamFlush")]
		private static extern int NStreamFlush(IntPtr hStream);

		[DllImport("NCore", EntryPoint = "NStreamGetLength")]
		private static extern int NStreamGetLength(IntPtr hStream, out long value);

		[DllImport("NCore", EntryPoint = "NStreamSetLength")]
		private static extern int NStreamSetLength(IntPtr hStream, long value);

		[DllImport("NCore", EntryPoint = "NStreamGetPosition")]
		private static extern int NStreamGetPosition(IntPtr hStream, out long value);

		[DllImport("NCore", EntryPoint = "NStreamSetPosition")]
		private static extern int NStreamSetPosition(IntPtr hStream, long value);

		[DllImport("NCore", EntryPoint = "NStreamSeek")]
		private static extern int NStreamSeek(IntPtr hStream, long offset, SeekOrigin origin);

		[DllImport("NCore", EntryPoint = "NStreamReadByte")]
		private static extern int NStreamReadByte(IntPtr hStream, out int value);

		[DllImport("NCore", EntryPoint = "NStreamRead")]
		private static extern int NStreamRead(IntPtr hStream, IntPtr pBuffer, UIntPtr count, out UIntPtr countRead);

		[DllImport("NCore", EntryPoint = "NStreamWriteByte")]
		private static extern int NStreamWriteByte(IntPtr hStream, byte value);

		[DllImport("NCore", EntryPoint = "NStreamWrite")]
		private static extern int NStreamWrite(IntPtr hStream, IntPtr pBuffer, UIntPtr count);

		/// <summary>
		/// Size of the scratch array and the most bytes a read or write callback moves per pass; a
		/// 2500-byte request runs as 1024, 1024 and 452.
		/// </summary>
		private const ulong bufferLength = 1024ul;

		private bool isDisposed = false;

		/// <summary>
		/// Passed to NObject.Free by Dispose only while ownsHandle is true; Dispose resets it to
		/// zero.
		/// </summary>
		private IntPtr handle = IntPtr.Zero;
		private bool ownsHandle = false;

		/// <summary>
		/// Set only by the stream-based constructor; ownsStream decides whether the native close
		/// callback closes it.
		/// </summary>
		private Stream stream;
		private bool ownsStream = false;

		/// <summary>
		/// Allocated only by the stream-based constructor, and shared by the read and write
		/// callbacks.
		/// </summary>
		private byte[] buffer;

		[DllImport("NCore", EntryPoint = "NCustomStreamCreate")]
		private static extern int NCustomStreamCreate(
			bool canRead,
			bool canWrite,
			bool canSeek,
			IntPtr pParam,
			NStreamCanCloseProc canCloseProc,
			NStreamCloseProc closeProc,
			NStreamFreeProc freeProc,
			NStreamFlushProc flushProc,
			NStreamGetLengthProc getLengthProc,
			NStreamSetLengthProc setLengthProc,
			NStreamGetPositionProc getPositionProc,
			NStreamSetPositionProc setPositionProc,
			NStreamSeekProc seekProc,
			NStreamReadByteProc readByteProc,
			NStreamReadProc readProc,
			NStreamWriteByteProc writeByteProc,
			NStreamWriteProc writeProc,
			out IntPtr hStream);

		/// <summary>
		/// Takes ownership by default, so disposing the wrapper frees the handle.
		/// </summary>
		public static NStream FromHandle(IntPtr handle)
		{
			return FromHandle(handle, true);
		}

		/// <summary>
		/// Both possible wrappers are built without ownership and then claimed through ClaimHandle,
		/// so the flag is set in one place. A handle whose native type matches NMemoryStream gets
		/// that subclass.
		/// </summary>
		public static NStream FromHandle(IntPtr handle, bool ownsHandle)
		{
			NStream instance;
			if (NMemoryStream.NativeType.IsInstanceOfType(handle))
			{
				instance = new NMemoryStream(handle, false);
			}
			else
			{
				instance = new NStream(handle, false);
			}
			if (ownsHandle)
			{
				instance.ClaimHandle();
			}
			return instance;
		}

		/// <summary>
		/// An NStream argument does not get a second native layer: its existing handle is reused
		/// without ownership, and ownsStream is ignored. Any other stream gets a new native custom
		/// stream.
		/// </summary>
		public static NStream FromStream(Stream stream, bool ownsStream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			if (stream is NStream)
				return FromHandle(((NStream)stream).Handle, false);
			return new NStream(stream, ownsStream);
		}

		/// <summary>
		/// Only records the handle and flag; no native call is made.
		/// </summary>
		internal NStream(IntPtr handle, bool claimHandle)
		{
			this.handle = handle;
			this.ownsHandle = claimHandle;
		}

		/// <summary>
		/// Native code keeps pointers to these callbacks. Each delegate is stored in a field so the
		/// garbage collector cannot reclaim it while the handle lives.
		/// </summary>
		internal NStream(Stream stream, bool ownsStream)
		{
			this.stream = stream;

			NStream_CanCloseDelegate = new NStreamCanCloseProc(NStream_CanClose);
			NStream_CloseDelegate = new NStreamCloseProc(NStream_Close);
			NStream_FreeDelegate = new NStreamFreeProc(NStream_Free);
			NStream_FlushDelegate = new NStreamFlushProc(NStream_Flush);
			NStream_GetLengthDelegate = new NStreamGetLengthProc(NStream_GetLength);
			NStream_SetLengthDelegate = new NStreamSetLengthProc(NStream_SetLength);
			NStream_GetPositionDelegate = new NStreamGetPositionProc(NStream_GetPosition);
			NStream_SetPositionDelegate = new NStreamSetPositionProc(NStream_SetPosition);
			NStream_SeekDelegate = new NStreamSeekProc(NStream_Seek);
			NStream_ReadByteDelegate = new NStreamReadByteProc(NStream_ReadByte);
			NStream_ReadDelegate = new NStreamReadProc(NStream_Read);
			NStream_WriteByteDelegate = new NStreamWriteByteProc(NStream_WriteByte);
			NStream_WriteDelegate = new NStreamWriteProc(NStream_Write);

			// The read, write and seek capabilities are sampled once here, and the native side
			// keeps them. The parameter pointer is zero because the callbacks are instance methods
			// that reach their state through this.
			NResult.Check(NCustomStreamCreate(
				stream.CanRead, stream.CanWrite, stream.CanSeek, IntPtr.Zero,
				NStream_CanCloseDelegate, NStream_CloseDelegate, NStream_FreeDelegate, NStream_FlushDelegate,
				NStream_GetLengthDelegate, NStream_SetLengthDelegate, NStream_GetPositionDelegate, NStream_SetPositionDelegate, NStream_SeekDelegate,
				NStream_ReadByteDelegate, NStream_ReadDelegate, NStream_WriteByteDelegate, NStream_WriteDelegate,
				out handle));

			// A handle created here is always owned by this wrapper.
			ownsHandle = true;
			this.ownsStream = ownsStream;
			this.buffer = new byte[bufferLength];
		}

		/// <summary>
		/// Runs Dispose(false) only when Close has not already completed.
		/// </summary>
		~NStream()
		{
			if (!isDisposed)
			{
				Dispose(false);
			}
		}

		/// <summary>
		/// Raised at the start of Dispose, so a free callback arriving while Dispose runs does
		/// nothing instead of re-entering Close.
		/// </summary>
		private bool isDisposing = false;

		/// <summary>
		/// Throws when the handle is already owned, so one wrapper cannot take ownership twice.
		/// </summary>
		private void ClaimHandle()
		{
			if (ownsHandle)
			{
				throw new InvalidOperationException("Handle is already claimed");
			}
			ownsHandle = true;
		}

		#region Delegates

		private delegate bool NStreamCanCloseProc(IntPtr pParam);
		private delegate void NStreamCloseProc(IntPtr pParam);
		private delegate int NStreamFlushProc(IntPtr pParam);
		private delegate void NStreamFreeProc(IntPtr pParam);
		private delegate int NStreamGetLengthProc(IntPtr pParam, out long value);
		private delegate int NStreamGetPositionProc(IntPtr pParam, out long value);
		private delegate int NStreamReadByteProc(IntPtr pParam, out int value);
		private delegate int NStreamReadProc(IntPtr pParam, IntPtr pBuffer, UIntPtr count, out UIntPtr countRead);
		private delegate int NStreamSeekProc(IntPtr pParam, long offset, SeekOrigin origin);
		private delegate int NStreamSetLengthProc(IntPtr pParam, long value);
		private delegate int NStreamSetPositionProc(IntPtr pParam, long value);
		private delegate int NStreamWriteByteProc(IntPtr pParam, byte value);
		private delegate int NStreamWriteProc(IntPtr pParam, IntPtr pBuffer, UIntPtr count);

		#endregion

		private NStreamCanCloseProc NStream_CanCloseDelegate;
		private NStreamCloseProc NStream_CloseDelegate;
		private NStreamFreeProc NStream_FreeDelegate;
		private NStreamFlushProc NStream_FlushDelegate;
		private NStreamGetLengthProc NStream_GetLengthDelegate;
		private NStreamSetLengthProc NStream_SetLengthDelegate;
		private NStreamGetPositionProc NStream_GetPositionDelegate;
		private NStreamSetPositionProc NStream_SetPositionDelegate;
		private NStreamSeekProc NStream_SeekDelegate;
		private NStreamReadByteProc NStream_ReadByteDelegate;
		private NStreamReadProc NStream_ReadDelegate;
		private NStreamWriteByteProc NStream_WriteByteDelegate;
		private NStreamWriteProc NStream_WriteDelegate;

		private bool NStream_CanClose(IntPtr pParam)
		{
			return true;
		}

		/// <summary>
		/// Exceptions are swallowed because this callback returns void and has no error code for
		/// native code.
		/// </summary>
		private void NStream_Close(IntPtr pParam)
		{
			try
			{
				if (ownsStream)
				{
					stream.Close();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Used when the native side releases the object outside Dispose. Handle and ownership are
		/// cleared first, so the Close and Dispose path that follows does not free the handle a
		/// second time.
		/// </summary>
		private void NStream_Free(IntPtr pParam)
		{
			if (!isDisposing)
			{
				handle = IntPtr.Zero;
				ownsHandle = false;
				Close();
			}
		}

		/// <summary>
		/// Each value-returning callback follows the same pattern: it returns 0 on success and
		/// turns any exception into a code through NResult.SetError.
		/// </summary>
		private int NStream_Flush(IntPtr pParam)
		{
			try
			{
				stream.Flush();
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetError(ex);
			}
		}

		private int NStream_GetLength(IntPtr pParam, out long value)
		{
			try
			{
				value = stream.Length;
				return 0;
			}
			catch (Exception ex)
			{
				// Out values are zeroed on failure so native code never reads an unset value.
				value = 0;
				return NResult.SetError(ex);
			}
		}

		private int NStream_SetLength(IntPtr pParam, long value)
		{
			try
			{
				stream.SetLength(value);
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetError(ex);
			}
		}

		private int NStream_GetPosition(IntPtr pParam, out long value)
		{
			try
			{
				value = stream.Position;
				return 0;
			}
			catch (Exception ex)
			{
				value = 0;
				return NResult.SetError(ex);
			}
		}

		private int NStream_SetPosition(IntPtr pParam, long value)
		{
			try
			{
				stream.Position = value;
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetError(ex);
			}
		}

		private int NStream_Seek(IntPtr pParam, long offset, SeekOrigin origin)
		{
			try
			{
				stream.Seek(offset, origin);
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetError(ex);
			}
		}

		private int NStream_ReadByte(IntPtr pParam, out int value)
		{
			try
			{
				// The managed stream's -1 end marker is passed through unchanged with a success
				// code.
				value = stream.ReadByte();
				return 0;
			}
			catch (Exception ex)
			{
				// On failure the value reported is -1, the same as end of stream.
				value = -1;
				return NResult.SetError(ex);
			}
		}

		/// <summary>
		/// Fills native memory in chunks until count is used up or a managed Read returns fewer
		/// bytes than asked. Example: count 3000 with 1500 bytes left gives 1024, then 476 of 1024
		/// asked, and the loop stops with countRead 1500. An exception reports countRead as 0 even
		/// when earlier chunks were already copied.
		/// </summary>
		private int NStream_Read(IntPtr pParam, IntPtr buffer, UIntPtr count, out UIntPtr countRead)
		{
			try
			{
				countRead = UIntPtr.Zero;
				while (count != UIntPtr.Zero)
				{
					ulong bufCount = Math.Min((ulong)count, bufferLength);
					int icount = (int)bufCount;
					int tmpCountRead = stream.Read(this.buffer, 0, icount);
					Marshal.Copy(this.buffer, 0, buffer, tmpCountRead);
					// Moves the destination forward by the bytes actually copied, not by the size
					// requested.
					buffer = new IntPtr(((long)buffer) + tmpCountRead);
					countRead = new UIntPtr(((ulong)countRead) + ((ulong)tmpCountRead));
					// A short read ends the loop, because a later Read would not fill the gap.
					count = ((tmpCountRead < icount) ? UIntPtr.Zero : new UIntPtr(((ulong)count) - bufCount));
				}
				return 0;
			}
			catch (Exception ex)
			{
				countRead = UIntPtr.Zero;
				return NResult.SetError(ex);
			}
		}

		private int NStream_WriteByte(IntPtr pParam, byte value)
		{
			try
			{
				stream.WriteByte(value);
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetError(ex);
			}
		}

		/// <summary>
		/// Copies each chunk from native memory into the scratch array, then writes it to the
		/// managed stream. Example: count 2048 runs two passes of 1024. Stream.Write has no partial
		/// result, so count always drops by the full chunk.
		/// </summary>
		private int NStream_Write(IntPtr pParam, IntPtr buffer, UIntPtr count)
		{
			try
			{
				while (count != UIntPtr.Zero)
				{
					ulong bufCount = Math.Min((ulong)count, bufferLength);
					int icount = (int)bufCount;
					Marshal.Copy(buffer, this.buffer, 0, icount);
					stream.Write(this.buffer, 0, icount);
					buffer = new IntPtr(((long)buffer) + icount);
					count = new UIntPtr(((ulong)count) - bufCount);
				}
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetError(ex);
			}
		}

		/// <summary>
		/// Called by Handle, so every member that reaches the native stream throws once Close has
		/// completed.
		/// </summary>
		protected void Check()
		{
			if (isDisposed) throw new ObjectDisposedException(null);
		}

		/// <summary>
		/// Only an owned handle is freed. The KeepAlive calls keep the stream and every callback
		/// delegate reachable until NObject.Free has returned, because native code may call close
		/// or free on them during that call. Handle and stream are cleared whether or not the
		/// handle was owned.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			isDisposing = true;
			if (ownsHandle)
			{
				NObject.Free(handle);
				GC.KeepAlive(stream);
				GC.KeepAlive(NStream_CanCloseDelegate);
				GC.KeepAlive(NStream_CloseDelegate);
				GC.KeepAlive(NStream_FreeDelegate);
				GC.KeepAlive(NStream_FlushDelegate);
				GC.KeepAlive(NStream_GetLengthDelegate);
				GC.KeepAlive(NStream_SetLengthDelegate);
				GC.KeepAlive(NStream_GetPositionDelegate);
				GC.KeepAlive(NStream_SetPositionDelegate);
				GC.KeepAlive(NStream_SeekDelegate);
				GC.KeepAlive(NStream_ReadByteDelegate);
				GC.KeepAlive(NStream_ReadDelegate);
				GC.KeepAlive(NStream_WriteByteDelegate);
				GC.KeepAlive(NStream_WriteDelegate);
			}
			handle = IntPtr.Zero;
			stream = null;
			base.Dispose(disposing);
		}

		public override void SetLength(long value)
		{
			NResult.Check(NStreamSetLength(Handle, value));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The native seek does not return the new position, so it is read back with a second call,
		/// reusing offset to hold it.
		/// </summary>
		public override long Seek(long offset, SeekOrigin origin)
		{
			NResult.Check(NStreamSeek(Handle, offset, origin));
			NResult.Check(NStreamGetPosition(Handle, out offset));
			GC.KeepAlive(this);
			return offset;
		}

		public override int ReadByte()
		{
			int value;
			NResult.Check(NStreamReadByte(Handle, out value));
			GC.KeepAlive(this);
			return value;
		}

		public override void WriteByte(byte value)
		{
			NResult.Check(NStreamWriteByte(Handle, value));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// count goes over as an unsigned native size, and the count read is narrowed back to int.
		/// </summary>
		public int Read(IntPtr pBuffer, int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "count is less than zero");
			UIntPtr countRead;
			NResult.Check(NStreamRead(Handle, pBuffer, new UIntPtr((uint)count), out countRead));
			GC.KeepAlive(this);
			return (int)(uint)countRead;
		}

		public long Read(IntPtr pBuffer, long count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "count is less than zero");
			UIntPtr countRead;
			NResult.Check(NStreamRead(Handle, pBuffer, new UIntPtr((ulong)count), out countRead));
			GC.KeepAlive(this);
			return (long)(ulong)countRead;
		}

		/// <summary>
		/// Bounds failures throw ArithmeticException, not ArgumentException. The array is pinned so
		/// native code can write to it through a raw address. Offset 10 starts the write ten bytes
		/// past the array start.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", "offset is less than zero");

			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "count is less than zero");

			int bufferLength = buffer.Length;
			if (offset + count > bufferLength)
				throw new ArithmeticException("The sum of offset and count is larger than the buffer length");

			GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				return Read(new IntPtr((long)pin.AddrOfPinnedObject() + offset), count);
			}
			finally
			{
				// Unpins even when the native read fails, so the array does not stay fixed in
				// memory.
				pin.Free();
			}
		}

		public void Write(IntPtr pBuffer, int count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "count is less than zero");

			NResult.Check(NStreamWrite(Handle, pBuffer, new UIntPtr((uint)count)));
			GC.KeepAlive(this);
		}

		public void Write(IntPtr pBuffer, long count)
		{
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "count is less than zero");

			NResult.Check(NStreamWrite(Handle, pBuffer, new UIntPtr((ulong)count)));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same checks and pinning as the array Read; the array stays pinned only while the native
		/// write runs.
		/// </summary>
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", "offset is less than zero");

			if (count < 0)
				throw new ArgumentOutOfRangeException("count", "count is less than zero");

			int bufferLength = buffer.Length;
			if (offset + count > bufferLength)
				throw new ArithmeticException("The sum of offset and count is larger than the buffer length");

			GCHandle pin = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				Write(new IntPtr((long)pin.AddrOfPinnedObject() + offset), count);
			}
			finally
			{
				pin.Free();
			}
		}

		public override void Flush()
		{
			NResult.Check(NStreamFlush(Handle));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Marks the wrapper disposed only after Dispose(true) returns, so Handle still works
		/// inside Dispose. Later calls do nothing, and the finalizer is suppressed.
		/// </summary>
		public override void Close()
		{
			if (!isDisposed)
			{
				Dispose(true);
				isDisposed = true;
				GC.SuppressFinalize(this);
			}
		}

		public IntPtr Handle
		{
			get
			{
				Check();
				return handle;
			}
		}

		/// <summary>
		/// For a stream-based instance this reports the capability sampled at creation, not the
		/// current value on the managed stream.
		/// </summary>
		public override bool CanRead
		{
			get
			{
				bool value;
				NResult.Check(NStreamCanRead(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool value;
				NResult.Check(NStreamCanWrite(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool value;
				NResult.Check(NStreamCanSeek(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		public override long Length
		{
			get
			{
				long value;
				NResult.Check(NStreamGetLength(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
		}

		/// <summary>
		/// Both accessors go to the native stream. For a stream-based instance they end up in the
		/// position callbacks on the managed stream.
		/// </summary>
		public override long Position
		{
			get
			{
				long value;
				NResult.Check(NStreamGetPosition(Handle, out value));
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				NResult.Check(NStreamSetPosition(Handle, value));
				GC.KeepAlive(this);
			}
		}
	}
}
