/*
 * Base for managed views of native blocks holding count elements of a fixed byte size. It records
 * the byte size, count and pointer. It frees the pointer on Dispose only when it owns it, and
 * Release hands that ownership to the caller. The untyped ToArray and ToValue go through the
 * abstract ToArrayInternal and ToValueInternal. NativeArray<T> maps these to its typed ToArray and
 * ToValue, which are built on its abstract typed CopyTo.
 */
using System;

namespace Neurotec.Interop
{
	public abstract class NativeArray : NDisposable
	{
		/// <summary>
		/// Byte size of the block, equal to elementSize * count.
		/// </summary>
		private nuint _size;

		private int _length;

		protected IntPtr _ptr;

		protected bool _ownsPtr;

		protected readonly int _elementSize;

		public IntPtr Ptr
		{
			get
			{
				Check();
				return _ptr;
			}
		}

		public int Size
		{
			get
			{
				Check();
				// checked throws OverflowException when the byte size exceeds int range; LongSize
				// avoids that limit.
				return checked((int)(uint)_size);
			}
		}

		public long LongSize
		{
			get
			{
				Check();
				return checked((long)(ulong)_size);
			}
		}

		public nuint NativeSize
		{
			get
			{
				Check();
				return _size;
			}
		}

		public int Length
		{
			get
			{
				Check();
				return _length;
			}
		}

		protected NativeArray(int count, int elementSize)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "count is less than zero");
			}
			if (elementSize < 1)
			{
				throw new ArgumentOutOfRangeException("elementSize", "elementSize is less than one");
			}
			// Multiplied in checked 64-bit arithmetic, so count 3 with elementSize 8 gives 24
			// bytes. No memory is allocated here; subclasses set _ptr.
			_size = (UIntPtr)checked((ulong)((long)elementSize * (long)count));
			_length = count;
			_elementSize = elementSize;
		}


		protected NativeArray(IntPtr ptr, int count, bool ownsPtr, int elementSize)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "count is less than zero");
			}
			if (elementSize < 1)
			{
				throw new ArgumentOutOfRangeException("elementSize", "elementSize is less than one");
			}
			// A zero pointer is accepted only for an empty array.
			if (ptr == IntPtr.Zero && count != 0)
			{
				throw new ArithmeticException("ptr is IntPtr.Zero");
			}
			_ptr = ptr;
			_size = (UIntPtr)checked((ulong)((long)elementSize * (long)count));
			_length = count;
			_ownsPtr = ownsPtr;
			_elementSize = elementSize;
		}


		protected override void Dispose(bool disposing)
		{
			if (_ownsPtr)
			{
				NCore.Free(_ptr);
			}
		}


		/// <summary>
		/// After Release the object reports Length 0 and owns nothing, so Dispose frees nothing and
		/// the caller becomes responsible for the returned pointer.
		/// </summary>
		public IntPtr Release()
		{
			if (!_ownsPtr)
			{
                throw new InvalidOperationException("NativeArray does not own Ptr");
			}
			IntPtr ptr = _ptr;
			_ptr = IntPtr.Zero;
			_ownsPtr = false;
			_size = UIntPtr.Zero;
			_length = 0;
			return ptr;
		}


		protected abstract Array ToArrayInternal(int realCount);

		protected abstract object ToValueInternal();


		public Array ToArray(int realCount)
		{
			return ToArrayInternal(realCount);
		}


		public object ToValue()
		{
			return ToValueInternal();
		}


		public abstract void CopyTo(Array array, int arrayIndex, int realCount);


		public void CopyTo(Array array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, _length);
		}


		public Array ToArray()
		{
			return ToArray(_length);
		}
	}
	public abstract class NativeArray<T> : NativeArray, INativeArray<T>
	{
		protected NativeArray(int count, int elementSize)
			: base(count, elementSize)
		{
		}


		protected NativeArray(IntPtr ptr, int count, bool ownsPtr, int elementSize)
			: base(ptr, count, ownsPtr, elementSize)
		{
		}


		protected override Array ToArrayInternal(int realCount)
		{
			return ToArray(realCount);
		}


		protected override object ToValueInternal()
		{
			return ToValue();
		}


		public abstract void CopyTo(T[] array, int arrayIndex, int realCount);


		/// <summary>
		/// Allocates exactly realCount elements and fills them through the subclass CopyTo.
		/// </summary>
		public new T[] ToArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			T[] array = new T[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}


		public void CopyTo(T[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}


		public new T[] ToArray()
		{
			return ToArray(Length);
		}


		public new abstract T ToValue();
	}
}
