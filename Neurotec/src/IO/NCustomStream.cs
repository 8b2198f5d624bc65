/*
 * Wraps a managed System.IO.Stream as a native NCore stream object, so native code can read,
 * write, seek and flush it through callbacks. Create packs the stream and a scratch buffer into a
 * Data instance, binds each of the ten static delegates to it as a callback, and passes them to
 * NCustomStreamCreateN together with the stream's CanRead, CanWrite and CanSeek flags. Each
 * callback recovers that Data from its pParam, forwards the call to the managed stream and returns
 * 0, or turns any exception into the result of NResult.SetLastError. Read and Write move bytes
 * through the scratch buffer in chunks of at most BufferSize.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.IO
{
	internal sealed class NCustomStream : NStream
	{
		#region Private fields

		/// <summary>
		/// Chunk size for the Read and Write callbacks and the length of each Data.Buffer, so no
		/// single managed Read or Write call exceeds 1024 bytes.
		/// </summary>
		private const ulong BufferSize = 1024;

		/// <summary>
		/// The delegates are created once in the static constructor and held in static fields, so
		/// every instance hands the native side the same delegate objects.
		/// </summary>
		private static readonly NCustomStreamFlushProc flushProc;
		private static readonly NCustomStreamGetLengthProc getLengthProc;
		private static readonly NCustomStreamSetLengthProc setLengthProc;
		private static readonly NCustomStreamGetPositionProc getPositionProc;
		private static readonly NCustomStreamSetPositionProc setPositionProc;
		private static readonly NCustomStreamSeekProc seekProc;
		private static readonly NCustomStreamReadByteProc readByteProc;
		private static readonly NCustomStreamReadProc readProc;
		private static readonly NCustomStreamWriteByteProc writeByteProc;
		private static readonly NCustomStreamWriteProc writeProc;

		[DllImport("NCore")]
		private static extern int NCustomStreamTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCustomStreamCreateN(bool canRead, bool canWrite, bool canSeek, HNCallback hFlush, HNCallback hGetLength, HNCallback hSetLength, HNCallback hGetPosition, HNCallback hSetPosition, HNCallback hSeek, HNCallback hReadByte, HNCallback hRead, HNCallback hWriteByte, HNCallback hWrite, out HNObject hStream);

		#endregion

		#region Private delegates

		private delegate int NCustomStreamFlushProc(IntPtr pParam);

		private delegate int NCustomStreamGetLengthProc(out long value, IntPtr pParam);

		private delegate int NCustomStreamSetLengthProc(long value, IntPtr pParam);

		private delegate int NCustomStreamGetPositionProc(out long value, IntPtr pParam);

		private delegate int NCustomStreamSetPositionProc(long value, IntPtr pParam);

		private delegate int NCustomStreamSeekProc(long offset, System.IO.SeekOrigin origin, IntPtr pParam);

		private delegate int NCustomStreamReadByteProc(out int value, IntPtr pParam);

		private delegate int NCustomStreamReadProc(IntPtr pBuffer, nuint bufferSize, out nuint sizeRead, IntPtr pParam);

		private delegate int NCustomStreamWriteByteProc(byte value, IntPtr pParam);

		private delegate int NCustomStreamWriteProc(IntPtr pBuffer, nuint bufferSize, IntPtr pParam);

		#endregion

		/// <summary>
		/// Each callback follows the same pattern: it casts pParam back to the Data given to
		/// CreateCallback, calls the managed stream, and returns 0 on success or the
		/// NResult.SetLastError code if anything throws.
		/// </summary>
		private static int NStream_Flush(IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				data.Stream.Flush();
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_GetLength(out long value, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				value = data.Stream.Length;
				return 0;
			}
			catch (Exception ex)
			{
				// An out parameter must be assigned on every path, so a failed Length query
				// reports 0 along with the error code.
				value = 0;
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_SetLength(long value, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				data.Stream.SetLength(value);
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_GetPosition(out long value, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				value = data.Stream.Position;
				return 0;
			}
			catch (Exception ex)
			{
				value = 0;
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_SetPosition(long value, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				data.Stream.Position = value;
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_Seek(long offset, System.IO.SeekOrigin origin, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				data.Stream.Seek(offset, origin);
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_ReadByte(out int value, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				value = data.Stream.ReadByte();
				return 0;
			}
			catch (Exception ex)
			{
				// -1 matches what Stream.ReadByte returns at end of stream, so a failure hands
				// back the same value as an end of stream, alongside the error code.
				value = -1;
				return NResult.SetLastError(ex);
			}
		}

		/// <summary>
		/// Fills the native buffer in chunks of up to BufferSize and stops once the buffer is full
		/// or a chunk comes back short; for 2500 requested bytes it asks for 1024, 1024, then 452,
		/// and if that last read returns 300, sizeRead ends at 2348.
		/// </summary>
		private static int NStream_Read(IntPtr pBuffer, nuint bufferSize, out nuint sizeRead, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				sizeRead = 0;
				while (bufferSize != 0)
				{
					var count = System.Math.Min(bufferSize, BufferSize);
					var icount = (int)count;
					// The managed stream may return fewer bytes than asked for, and 0 at end of
					// stream; only the bytes actually read are copied and counted.
					var currentSizeRead = data.Stream.Read(data.Buffer, 0, icount);
					Marshal.Copy(data.Buffer, 0, pBuffer, currentSizeRead);
					pBuffer += currentSizeRead;
					sizeRead = sizeRead + (nuint)currentSizeRead;
					// A short read is taken as the end of the available data and ends the loop,
					// instead of asking again for the rest.
					bufferSize = currentSizeRead < icount ? 0 : (nuint)(bufferSize - count);
				}

				return 0;
			}
			catch (Exception ex)
			{
				sizeRead = 0;
				return NResult.SetLastError(ex);
			}
		}

		private static int NStream_WriteByte(byte value, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				data.Stream.WriteByte(value);
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		/// <summary>
		/// Copies the native buffer into the scratch array one chunk at a time and writes each
		/// chunk in full; 2500 bytes go out as 1024, 1024 and 452, and a zero size writes nothing.
		/// </summary>
		private static int NStream_Write(IntPtr pBuffer, nuint bufferSize, IntPtr pParam)
		{
			try
			{
				var data = (Data)NTypes.GetObjectFromPointer(pParam);
				while (bufferSize != 0)
				{
					var count = System.Math.Min(bufferSize, BufferSize);
					var icount = (int)count;
					Marshal.Copy(pBuffer, data.Buffer, 0, icount);
					data.Stream.Write(data.Buffer, 0, icount);
					pBuffer += icount;
					bufferSize -= (nuint)count;
				}

				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		/// <summary>
		/// Builds the Data first, so its null check throws before any callback is made, then binds
		/// all ten callbacks to that one instance so every native call reaches the same stream and
		/// buffer.
		/// </summary>
		private static HNObject Create(System.IO.Stream stream)
		{
			var data = new Data(stream);
			using (var flush = NTypes.CreateCallback(flushProc, data))
			using (var getLength = NTypes.CreateCallback(getLengthProc, data))
			using (var setLength = NTypes.CreateCallback(setLengthProc, data))
			using (var getPosition = NTypes.CreateCallback(getPositionProc, data))
			using (var setPosition = NTypes.CreateCallback(setPositionProc, data))
			using (var seek = NTypes.CreateCallback(seekProc, data))
			using (var readByte = NTypes.CreateCallback(readByteProc, data))
			using (var read = NTypes.CreateCallback(readProc, data))
			using (var writeByte = NTypes.CreateCallback(writeByteProc, data))
			using (var write = NTypes.CreateCallback(writeProc, data))
			{
				HNObject handle;
				// The capability flags are read from the managed stream once, here at creation.
				NResult.Check(NCustomStreamCreateN(stream.CanRead, stream.CanWrite, stream.CanSeek, flush, getLength, setLength, getPosition, setPosition, seek, readByte, read, writeByte, write, out handle));
				return handle;
			}
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NCustomStreamTypeOf, true);
			}
		}

		/// <summary>
		/// Assigns the delegates before registering the type, so they exist before the NTypeMap
		/// factory can create any instance.
		/// </summary>
		static NCustomStream()
		{
			flushProc = NStream_Flush;
			getLengthProc = NStream_GetLength;
			setLengthProc = NStream_SetLength;
			getPositionProc = NStream_GetPosition;
			setPositionProc = NStream_SetPosition;
			seekProc = NStream_Seek;
			readByteProc = NStream_ReadByte;
			readProc = NStream_Read;
			writeByteProc = NStream_WriteByte;
			writeProc = NStream_Write;
			// Registers a factory so a native handle of this type can be wrapped back into an
			// NCustomStream.
			NTypeMap.Add(NCustomStreamTypeOf, typeof(NCustomStream), h => new NCustomStream(h));
		}
		private NCustomStream(HNObject handle)
			: base(handle)
		{
		}

		#region Internal constructors

		internal NCustomStream(System.IO.Stream stream)
			: this(Create(stream))
		{
		}

		#endregion

		/// <summary>
		/// References each shared delegate so they stay reachable at least until the object is
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				GC.KeepAlive(flushProc);
				GC.KeepAlive(getLengthProc);
				GC.KeepAlive(setLengthProc);
				GC.KeepAlive(getPositionProc);
				GC.KeepAlive(setPositionProc);
				GC.KeepAlive(seekProc);
				GC.KeepAlive(readByteProc);
				GC.KeepAlive(readProc);
				GC.KeepAlive(writeByteProc);
				GC.KeepAlive(writeProc);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Per-stream state handed to every callback through pParam: the wrapped stream and a
		/// scratch buffer of BufferSize bytes that the Read and Write callbacks reuse.
		/// </summary>
		private sealed class Data
		{
			public readonly System.IO.Stream Stream;
			public readonly byte[] Buffer = new byte[BufferSize];

			public Data(System.IO.Stream stream)
			{
				if (stream == null) throw new ArgumentNullException("stream");
				Stream = stream;
			}
		}
	}
}
