/*
 * Wraps a native memory buffer handle and moves bytes between it, other buffers, raw pointers,
 * managed arrays and streams. Every public constructor ends in the private handle constructor, fed
 * by a private static Create overload that calls the native library and passes its result code to
 * NResult.Check. Int and long overloads convert to UIntPtr in checked arithmetic and forward to
 * the UIntPtr overload, so negative values throw OverflowException instead of wrapping. Managed
 * arrays are pinned with a GCHandle for the span of each native copy. When a buffer is built over
 * an array, the array is pinned for the life of a Data object handed to the native free callback.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.IO
{
	public sealed class NBuffer : NObject
	{
		#region Static members

		/// <summary>
		/// Chunk size for WriteTo: the buffer's bytes pass through a pinned managed array of this
		/// many bytes before each Stream.Write call.
		/// </summary>
		private const int WriteBufferSize = 4096;

		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferTypeOf(out HNObject hValue);

		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCopy(HNObject hSrcBuffer, UIntPtr srcOffset, HNObject hDstBuffer, UIntPtr dstOffset, UIntPtr size);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferGetEmpty(out HNObject hValue);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCreate(UIntPtr size, out HNObject hBuffer);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCreateFromPtr(IntPtr ptr, UIntPtr size, bool ownsPtr, out HNObject hBuffer);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCreateFromPtrEx(IntPtr ptr, UIntPtr size, NMemoryType ptrType, out HNObject hBuffer);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCreateFromPtrWithFree(IntPtr ptr, UIntPtr size, HNCallback hFree, out HNObject hBuffer);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCreateFromBuffer(HNObject hSrcBuffer, UIntPtr offset, UIntPtr size, out HNObject hBuffer);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCopyTo(HNObject hBuffer, HNObject hDstBuffer, UIntPtr dstOffset);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCopyToPtr(HNObject hBuffer, IntPtr pDstBuffer, UIntPtr dstBufferSize);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCopyToPtrRange(HNObject hBuffer, UIntPtr offset, IntPtr pDstBuffer, UIntPtr dstBufferSize, UIntPtr size);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferCopyFromPtr(HNObject hBuffer, IntPtr pSrcBuffer, UIntPtr srcBufferSize, UIntPtr offset);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferGetPtr(HNObject hBuffer, out IntPtr value);
		[DllImport(NCore.Library, CallingConvention = CallingConvention.StdCall)]
		private static extern int NBufferGetSize(HNObject hBuffer, out UIntPtr value);

		private static HNObject Create(UIntPtr size)
		{
			HNObject hBuffer;
			NResult.Check(NBufferCreate(size, out hBuffer));
			return hBuffer;
		}

		private static HNObject Create(IntPtr ptr, UIntPtr size, bool ownsPtr)
		{
			HNObject hBuffer;
			NResult.Check(NBufferCreateFromPtr(ptr, size, ownsPtr, out hBuffer));
			return hBuffer;
		}

		private static HNObject Create(IntPtr ptr, UIntPtr size, NMemoryType ptrType)
		{
			HNObject hBuffer;
			NResult.Check(NBufferCreateFromPtrEx(ptr, size, ptrType, out hBuffer));
			return hBuffer;
		}

		/// <summary>
		/// Data checks the range and pins the array, and the Data object goes along as the state of
		/// the free callback built from NTypes.pointerFreeProc.
		/// </summary>
		private static HNObject Create(byte[] array, int arrayIndex, int arrayCount)
		{
			Data data = Data.Create(array, arrayIndex, arrayCount);
			using (HNCallback hFree = NTypes.CreateCallback(NTypes.pointerFreeProc, data))
			{
				HNObject hBuffer;
				// The native pointer starts arrayIndex bytes into the pinned array, e.g. index 16
				// and count 32 describe array[16..47]; a null array, which Data accepts only with
				// index and count 0, becomes IntPtr.Zero with size 0.
				NResult.Check(NBufferCreateFromPtrWithFree(data == null ? IntPtr.Zero : data.handle.AddrOfPinnedObject() + arrayIndex, (UIntPtr)arrayCount, hFree, out hBuffer));
				return hBuffer;
			}
		}

		private static HNObject Create(NBuffer srcBuffer, UIntPtr offset, UIntPtr size)
		{
			if (srcBuffer == null) throw new ArgumentNullException("srcBuffer");
			HNObject hBuffer;
			NResult.Check(NBufferCreateFromBuffer(srcBuffer.SafeHandle, offset, size, out hBuffer));
			return hBuffer;
		}

		/// <summary>
		/// Unlike the byte[] constructor, which passes a null array on as a zero-length range, this
		/// returns null for a null array.
		/// </summary>
		public static NBuffer FromArray(byte[] array)
		{
			if (array != null)
				return new NBuffer(array);
			return null;
		}

		public static void Copy(NBuffer srcBuffer, int srcOffset, NBuffer dstBuffer, int dstOffset, int size)
		{
			// Each int is converted inside checked, so a negative offset or size throws
			// OverflowException before the native copy is tried.
			checked
			{
				Copy(srcBuffer, (UIntPtr)srcOffset, dstBuffer, (UIntPtr)dstOffset, (UIntPtr)size);
			}
		}

		public static void Copy(NBuffer srcBuffer, long srcOffset, NBuffer dstBuffer, long dstOffset, long size)
		{
			checked
			{
				Copy(srcBuffer, (UIntPtr)srcOffset, dstBuffer, (UIntPtr)dstOffset, (UIntPtr)size);
			}
		}

		/// <summary>
		/// Copies size bytes from srcOffset in one buffer to dstOffset in another; range limits are
		/// left to the native call, whose result code goes to NResult.Check.
		/// </summary>
		public static void Copy(NBuffer srcBuffer, UIntPtr srcOffset, NBuffer dstBuffer, UIntPtr dstOffset, UIntPtr size)
		{
			if (srcBuffer == null) throw new ArgumentNullException("srcBuffer");
			if (dstBuffer == null) throw new ArgumentNullException("dstBuffer");
			NResult.Check(NBufferCopy(srcBuffer.SafeHandle, srcOffset, dstBuffer.SafeHandle, dstOffset, size));
		}

		/// <summary>
		/// Registers the native type-of function with a factory that wraps a raw handle as NBuffer,
		/// so NTypeMap can map handles of this native type to this class.
		/// </summary>
		static NBuffer()
		{
			NTypeMap.Add(NBufferTypeOf, typeof(NBuffer), (h) => new NBuffer(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NBufferTypeOf, true); }
		}

		#endregion

		#region Instance members

		/// <summary>
		/// Shared empty buffer fetched from the native library through NBufferGetEmpty.
		/// </summary>
		public static NBuffer Empty { get { return NObject.GetObject<NBuffer>(NBufferGetEmpty, true); } }

		#endregion

		#region Constructors

		/// <summary>
		/// Every public constructor chains down to this one with a handle computed by a static
		/// Create call in its initializer.
		/// </summary>
		private NBuffer(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// The checked conversion to ulong makes negative sizes throw OverflowException, e.g. new
		/// NBuffer(-1).
		/// </summary>
		public NBuffer(int size)
			: this((UIntPtr)checked((ulong)size))
		{
		}

		public NBuffer(long size)
			: this((UIntPtr)checked((ulong)size))
		{
		}

		public NBuffer(UIntPtr size)
			: this(Create(size))
		{
		}

		/// <summary>
		/// Pointer overloads without an ownsPtr argument pass it as true.
		/// </summary>
		public NBuffer(IntPtr ptr, int size)
			: this(ptr, (UIntPtr)checked((ulong)size), true)
		{
		}

		public NBuffer(IntPtr ptr, long size)
			: this(ptr, (UIntPtr)checked((ulong)size), true)
		{
		}

		public NBuffer(IntPtr ptr, UIntPtr size)
			: this(ptr, size, true)
		{
		}

		public NBuffer(IntPtr ptr, int size, bool ownsPtr)
			: this(ptr, (UIntPtr)checked((ulong)size), ownsPtr)
		{
		}

		public NBuffer(IntPtr ptr, long size, bool ownsPtr)
			: this(ptr, (UIntPtr)checked((ulong)size), ownsPtr)
		{
		}

		public NBuffer(IntPtr ptr, UIntPtr size, bool ownsPtr)
			: this(Create(ptr, size, ownsPtr))
		{
		}

		public NBuffer(IntPtr ptr, int size, NMemoryType ptrType)
			: this(ptr, (UIntPtr)checked((ulong)size), ptrType)
		{
		}

		public NBuffer(IntPtr ptr, long size, NMemoryType ptrType)
			: this(ptr, (UIntPtr)checked((ulong)size), ptrType)
		{
		}

		public NBuffer(IntPtr ptr, UIntPtr size, NMemoryType ptrType)
			: this(Create(ptr, size, ptrType))
		{
		}

		/// <summary>
		/// A null array becomes index 0 and count 0, the only range Data.Create accepts for null.
		/// </summary>
		public NBuffer(byte[] array)
			: this(array, 0, array == null ? 0 : array.Length)
		{
		}

		public NBuffer(byte[] array, int arrayIndex, int arrayCount)
			: this(Create(array, arrayIndex, arrayCount))
		{
		}

		public NBuffer(NBuffer srcBuffer, UIntPtr offset, UIntPtr size)
			: this(Create(srcBuffer, offset, size))
		{
		}

		#endregion

		public void CopyTo(NBuffer dstBuffer, int dstOffset)
		{
			CopyTo(dstBuffer, (UIntPtr)checked((ulong)dstOffset));
		}

		public void CopyTo(NBuffer dstBuffer, long dstOffset)
		{
			CopyTo(dstBuffer, (UIntPtr)checked((ulong)dstOffset));
		}

		/// <summary>
		/// Copies all of this buffer into dstBuffer starting at dstOffset; whether it fits is left
		/// to the native call.
		/// </summary>
		public void CopyTo(NBuffer dstBuffer, UIntPtr dstOffset)
		{
			if (dstBuffer == null) throw new ArgumentNullException("dstBuffer");
			NResult.Check(NBufferCopyTo(SafeHandle, dstBuffer.SafeHandle, dstOffset));
		}

		public void CopyTo(IntPtr pDstBuffer, int dstBufferSize)
		{
			CopyTo(pDstBuffer, (UIntPtr)checked((ulong)dstBufferSize));
		}

		public void CopyTo(IntPtr pDstBuffer, long dstBufferSize)
		{
			CopyTo(pDstBuffer, (UIntPtr)checked((ulong)dstBufferSize));
		}

		/// <summary>
		/// dstBufferSize is passed as the capacity of pDstBuffer, not as a count chosen by this
		/// method.
		/// </summary>
		public void CopyTo(IntPtr pDstBuffer, UIntPtr dstBufferSize)
		{
			NResult.Check(NBufferCopyToPtr(SafeHandle, pDstBuffer, dstBufferSize));
		}

		public void CopyTo(byte[] array, int arrayIndex)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			if (arrayIndex < 0)
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");

			// Size is read once and used for both the bounds check and the copy; e.g. a 10-byte
			// buffer into a 12-byte array allows arrayIndex 0 to 2, while 3 gives 13 and throws
			// ArgumentException.
			int size = Size;
			if (checked(arrayIndex + size) > array.Length)
				throw new ArgumentException("arrayIndex + Size is greater than array.Length");

			// An empty buffer returns here, before the array is pinned or the native call is made.
			if (size == 0)
				return;

			// Pinning stops the garbage collector from moving the array while native code writes
			// through its address; the finally block unpins it even when an exception is thrown.
			GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				NResult.Check(NBufferCopyToPtr(SafeHandle, handle.AddrOfPinnedObject() + arrayIndex, (UIntPtr)size));
			}
			finally
			{
				handle.Free();
			}
		}

		public void CopyTo(int offset, IntPtr pDstBuffer, int dstBufferSize, int size)
		{
			checked
			{
				CopyTo((UIntPtr)offset, pDstBuffer, (UIntPtr)dstBufferSize, (UIntPtr)size);
			}
		}

		public void CopyTo(long offset, IntPtr pDstBuffer, long dstBufferSize, long size)
		{
			checked
			{
				CopyTo((UIntPtr)offset, pDstBuffer, (UIntPtr)dstBufferSize, (UIntPtr)size);
			}
		}

		/// <summary>
		/// Copies size bytes starting at offset in this buffer into pDstBuffer, whose capacity is
		/// given as dstBufferSize.
		/// </summary>
		public void CopyTo(UIntPtr offset, IntPtr pDstBuffer, UIntPtr dstBufferSize, UIntPtr size)
		{
			NResult.Check(NBufferCopyToPtrRange(SafeHandle, offset, pDstBuffer, dstBufferSize, size));
		}

		public void CopyTo(int offset, byte[] array, int arrayIndex, int size)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", "offset is less than zero");
			if (arrayIndex < 0)
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (size < 0)
				throw new ArgumentOutOfRangeException("size", "size is less than zero");

			// The sums are checked so values near int.MaxValue throw OverflowException instead of
			// wrapping negative and slipping past the bound; e.g. offset 4 and size 8 on a 10-byte
			// buffer give 12 and throw ArgumentException.
			checked
			{
				if (offset + size > Size)
					throw new ArgumentException("offset + size is greater than Size");

				if (arrayIndex + size > array.Length)
					throw new ArgumentException("arrayIndex + size is greater than array.Length");
			}

			if (size == 0)
				return;

			GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				checked
				{
					// The destination capacity passed is size itself, since exactly size bytes of
					// the array after arrayIndex were checked above.
					NResult.Check(NBufferCopyToPtrRange(SafeHandle, (UIntPtr)offset, handle.AddrOfPinnedObject() + arrayIndex, (UIntPtr)size, (UIntPtr)size));
				}
			}
			finally
			{
				handle.Free();
			}
		}

		public void CopyFrom(IntPtr pSrcBuffer, int srcBufferSize, int offset)
		{
			checked
			{
				CopyFrom(pSrcBuffer, (UIntPtr)srcBufferSize, (UIntPtr)offset);
			}
		}

		public void CopyFrom(IntPtr pSrcBuffer, long srcBufferSize, long offset)
		{
			checked
			{
				CopyFrom(pSrcBuffer, (UIntPtr)srcBufferSize, (UIntPtr)offset);
			}
		}

		/// <summary>
		/// Writes srcBufferSize bytes from pSrcBuffer into this buffer starting at offset.
		/// </summary>
		public void CopyFrom(IntPtr pSrcBuffer, UIntPtr srcBufferSize, UIntPtr offset)
		{
			NResult.Check(NBufferCopyFromPtr(SafeHandle, pSrcBuffer, srcBufferSize, offset));
		}

		public void CopyFrom(byte[] array, int arrayIndex, int arrayCount, int offset)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			if (arrayIndex < 0)
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (arrayCount < 0)
				throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", "offset is less than zero");

			// E.g. arrayIndex 2 with arrayCount 5 needs array.Length of at least 7 and, with
			// offset 3, a buffer Size of at least 8.
			checked
			{
				if (arrayIndex + arrayCount > array.Length)
					throw new ArgumentException("arrayIndex + arrayCount is greater than array.Length");

				int size = Size;
				if (offset + arrayCount > size)
					throw new ArgumentException("offset + arrayCount is greater than Size");

				if (size == 0)
					return;

				GCHandle handle = GCHandle.Alloc(array, GCHandleType.Pinned);
				try
				{
					// The source address starts arrayIndex bytes into the pinned array, and
					// arrayCount is passed as the source size.
					NResult.Check(NBufferCopyFromPtr(SafeHandle, handle.AddrOfPinnedObject() + arrayIndex, (UIntPtr)arrayCount, (UIntPtr)offset));
				}
				finally
				{
					handle.Free();
				}
			}
		}

		/// <summary>
		/// Allocates exactly Size bytes, so a size that fails Size's checked int conversion throws
		/// before any copy; an empty buffer gives an empty array.
		/// </summary>
		public byte[] ToArray()
		{
			byte[] array = new byte[Size];
			CopyTo(array, 0);
			return array;
		}

		public void WriteTo(System.IO.Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			// When the target is an NStreamStream, this buffer goes in one call to the Write of
			// its Stream property, and the managed chunk loop is skipped.
			NStreamStream nStreamStream = stream as NStreamStream;
			if (nStreamStream != null)
			{
				nStreamStream.Stream.Write(this);
				return;
			}

			checked
			{
				IntPtr ptr = Ptr;
				long size = LongSize;
				// Splits the size into whole 4096-byte packets and a remainder: 10,000 bytes give
				// 2 packets and a final 1,808-byte part; size 0 gives no packets and a zero-length
				// final write.
				int lastPartLength = (int)(size % WriteBufferSize);
				long numPackets = (size / WriteBufferSize);

				byte[] buffer = new byte[WriteBufferSize];
				GCHandle gcHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				IntPtr pWriteBuffer = gcHandle.AddrOfPinnedObject();

				try
				{
					// Each pass copies one chunk from native memory into the pinned array, writes
					// it to the stream and moves the raw pointer forward by the chunk size.
					for (long i = 0; i != numPackets; ++i)
					{
						NCore.Copy(pWriteBuffer, ptr, WriteBufferSize);
						stream.Write(buffer, 0, WriteBufferSize);
						ptr = (IntPtr)(((long)ptr) + WriteBufferSize);
					}

					NCore.Copy(pWriteBuffer, ptr, lastPartLength);
					// Keeps this object reachable until the last copy through its raw Ptr is done,
					// so it cannot be collected while that address is still being read.
					GC.KeepAlive(this);
					stream.Write(buffer, 0, lastPartLength);
				}
				finally
				{
					gcHandle.Free();
				}
			}
		}

		public IntPtr Ptr
		{
			get
			{
				IntPtr value;
				NResult.Check(NBufferGetPtr(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Checked int view of NativeSize: a 3,000,000,000-byte buffer fails the uint-to-int step
		/// with OverflowException, so large buffers need LongSize or NativeSize.
		/// </summary>
		public int Size { get { return checked((int)(uint)NativeSize); } }
		public long LongSize { get { return checked((long)(ulong)NativeSize); } }

		public UIntPtr NativeSize
		{
			get
			{
				UIntPtr value;
				NResult.Check(NBufferGetSize(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Keeps a caller's array pinned while a native buffer built over its address exists; an
		/// instance is passed as the state of the free callback.
		/// </summary>
		private sealed class Data
		{
			/// <summary>
			/// Holds a reference to the array alongside the pinned handle.
			/// </summary>
			private byte[] _array;

			internal GCHandle handle;

			public static Data Create(byte[] array, int arrayIndex, int arrayCount)
			{
				if (arrayIndex < 0)
					throw new ArgumentOutOfRangeException("arrayIndex", "index is less than zero");

				if (arrayCount < 0)
					throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");

				checked
				{
					// A null array counts as length 0, so with negatives already rejected only
					// index 0 and count 0 pass; the checked sum makes large values throw
					// OverflowException rather than wrap.
					if (arrayIndex + arrayCount > (array == null ? 0 : array.Length))
						throw new ArgumentException("arrayIndex plus arrayCount is greater than array length");
				}

				if (array != null)
					return new Data(array);
				return null;
			}

			private Data(byte[] array)
			{
				_array = array;
				handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			}

			/// <summary>
			/// The finalizer releases the pin if it is still allocated, so the garbage collector
			/// can move and reclaim the array again.
			/// </summary>
			~Data()
			{
				if (handle.IsAllocated)
				{
					handle.Free();
				}
				_array = null;
			}
		}
	}
}
