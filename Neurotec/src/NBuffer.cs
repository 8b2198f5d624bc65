/*
 * Wraps a block of bytes so it can be handed out as a pointer and length, copied into a managed
 * array or written to a stream. The block is either a pinned slice of a managed array or a native
 * pointer. The array constructors pin the array with a GCHandle and point at the slice's index
 * offset. The pointer constructors store the pointer and whether disposal should release it
 * through NCore.Free. Dispose releases whichever resource the buffer owns, then zeroes the stored
 * pointer and length, and every property getter calls Check before returning a value.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Neurotec
{
    public class NBuffer : NDisposable
    {
        #region Public static methods

        /// <summary>
        /// Takes ownership of ptr even when construction fails: the catch frees it and rethrows.
        /// For example, a length of 2^63 becomes a negative long after the cast, the constructor
        /// throws, and ptr is freed here.
        /// </summary>
        public static NBuffer Wrap(IntPtr ptr, UIntPtr length)
        {
            try
            {
                return new NBuffer(ptr, (long)(ulong)length, true);
            }
            catch
            {
                NCore.Free(ptr);
                throw;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Selects the release path in Dispose and the write path in WriteTo; array, index and
        /// count are set only when it is true.
        /// </summary>
        private bool isArray;
        private byte[] array;
        private int index;
        private int count;

        private GCHandle handle;

        private IntPtr ptr;
        private long length;
        private bool ownsPtr;

        #endregion

        #region Cosntructors

        /// <summary>
        /// A null array passes the range checks as an empty slice with index 0 and count 0.
        /// </summary>
        public NBuffer(byte[] array)
            : this(array, 0, array == null ? 0 : array.Length)
        {
        }

        public NBuffer(byte[] array, int index, int count)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index", "index is less than zero");
            if (count < 0) throw new ArgumentOutOfRangeException("count", "count is less than zero");
            // The slice must fit inside the array, so index 2 with count 3 on a 4-byte array is
            // rejected.
            if (index + count > (array == null ? 0 : array.Length)) throw new ArgumentException("index plus count is greater than value length");

            isArray = true;
            this.array = array;
            this.index = index;
            this.count = count;
            this.handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            // The pointer is the pinned start plus index, so index 4 points four bytes into the
            // array.
            this.ptr = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + index);
            this.length = count;
            // Array buffers always own their pin, so Dispose frees the GCHandle.
            this.ownsPtr = true;
        }

        public NBuffer(IntPtr ptr, int length)
            : this(ptr, length, true)
        {
        }

        public NBuffer(IntPtr ptr, long length)
            : this(ptr, length, true)
        {
        }

        public NBuffer(IntPtr ptr, int length, bool ownsPtr)
            : this(ptr, (long)length, ownsPtr)
        {
        }

        public NBuffer(IntPtr ptr, long length, bool ownsPtr)
        {
            if (length < 0L) throw new ArgumentOutOfRangeException("length", "length is less than zero");

            isArray = false;
            this.ptr = ptr;
            this.length = length;
            this.ownsPtr = ownsPtr;
        }

        #endregion

        /// <summary>
        /// Only owned resources are released, but the stored pointer and length are cleared either
        /// way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (ownsPtr)
            {
                if (isArray)
                {
                    handle.Free();
                }
                else
                {
                    NCore.Free(ptr);
                }
            }
            this.ptr = IntPtr.Zero;
            this.length = 0;
        }

        public byte[] ToArray()
        {
            return NCore.PtrToArray(ptr, length);
        }

        public void WriteTo(Stream stream)
        {
            if (isArray)
            {
                if (stream == null) throw new ArgumentNullException("stream");
                // Array buffers write the managed slice directly, and only this path rejects a
                // null stream; the native path passes the stream to NCore as it is.
                stream.Write(array, index, count);
            }
            else
            {
                NCore.WriteBufferToStream(ptr, length, stream);
            }
        }

        #region Public properties

        public IntPtr Ptr
        {
            get
            {
                Check();
                return ptr;
            }
        }

        public int Length
        {
            get
            {
                Check();
                // Narrows the 64-bit length to int; LongLength returns the full value.
                return (int)this.length;
            }
        }

        public long LongLength
        {
            get
            {
                Check();
                return this.length;
            }
        }

        public UIntPtr UIntPtrLength
        {
            get
            {
                Check();
                return new UIntPtr((ulong)this.length);
            }
        }

        #endregion
    }
}
