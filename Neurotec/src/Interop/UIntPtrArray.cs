/*
 * Holds an unmanaged array of pointer-sized unsigned integers on top of ValueTypeArray. Most
 * constructors forward to the base class, which either pins a managed UIntPtr array or wraps
 * native memory. The obsolete int and long constructors instead allocate a native buffer and write
 * each element into it. The obsolete CopyTo and To methods read elements either from the managed
 * array or, when there is none, by walking Ptr one pointer at a time, narrowing each value with
 * overflow checks.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class UIntPtrArray : ValueTypeArray<UIntPtr>
	{
		/// <summary>
		/// Runs inside the base constructor call, so the range is validated and the buffer exists
		/// before the constructor body writes into it. A null array passes only with a zero count.
		/// For example, arrayIndex 2 and arrayCount 3 on a four-element array fail because 5
		/// exceeds 4.
		/// </summary>
		private static IntPtr Alloc<T>(T[] array, int arrayIndex, int arrayCount)
		{
			// Check arguments
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "index is less than zero");
			if (arrayCount < 0) throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");
			if (arrayIndex + arrayCount > ((array == null) ? 0 : array.Length)) throw new ArgumentException("arrayIndex plus arrayCount is greater than array length");
			// Alloc memory
			return NCore.Alloc(arrayCount * UIntPtr.Size);
		}

		public UIntPtrArray(int count) : base(count)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public UIntPtrArray(UIntPtr[] array)
			: base(array)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public UIntPtrArray(UIntPtr[] array, int arrayIndex, int arrayCount)
			: base(array, arrayIndex, arrayCount)
		{
		}

		public UIntPtrArray(UIntPtr value, int count) : base(value, count)
		{
		}

		/// <summary>
		/// A null array is treated as empty, giving a count of zero.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use UIntPtrArray(IntPtr ptr, int count) constructor")]
		public UIntPtrArray(int[] array)
			: this(array, 0, (array == null) ? 0 : array.Length)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use UIntPtrArray(IntPtr ptr, int count) constructor")]
		public UIntPtrArray(int[] array, int arrayIndex, int arrayCount)
			: base(Alloc(array, arrayIndex, arrayCount), arrayCount)
		{
			// Copy data
			for (int i = 0; i < arrayCount; i++)
			{
				int element = array[arrayIndex + i];
				// Native elements are unsigned, so a negative element is refused rather than
				// wrapped around.
				if (element < 0) throw new ArgumentException("One of array elements is less than zero");
				// Each element takes one pointer-sized slot at offset i * IntPtr.Size, which
				// equals the UIntPtr.Size used by Alloc. For example, element 7 at i 2 lands at
				// byte 16 in a 64-bit process.
				Marshal.WriteIntPtr(_ptr, i * IntPtr.Size, (IntPtr)(long)(unchecked((UIntPtr)(uint)element)));
			}
		}

		/// <summary>
		/// The checked conversion throws OverflowException for a negative value, so -1 cannot be
		/// stored as a huge unsigned number.
		/// </summary>
		[Obsolete("Use UIntPtrArray(IntPtr ptr, int count) constructor")]
		public UIntPtrArray(int value, int count) : this((UIntPtr)checked((ulong)value), count)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use UIntPtrArray(IntPtr ptr, int count) constructor")]
		public UIntPtrArray(long[] array)
			: this(array, 0, (array == null) ? 0 : array.Length)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use UIntPtrArray(IntPtr ptr, int count) constructor")]
		public UIntPtrArray(long[] array, int arrayIndex, int arrayCount)
			: base(Alloc(array, arrayIndex, arrayCount), arrayCount)
		{
			// Copy data
			for (int i = 0; i < arrayCount; i++)
			{
				long element = array[arrayIndex + i];
				if (element < 0) throw new ArgumentException("One of array elements is less than zero");
				Marshal.WriteIntPtr(_ptr, i * IntPtr.Size, (IntPtr)(long)(unchecked((UIntPtr)(ulong)element)));
			}
		}

		[Obsolete("Use UIntPtrArray(IntPtr ptr, int count) constructor")]
		public UIntPtrArray(long value, int count) : this((UIntPtr)checked((ulong)value), count)
		{
		}

		/// <summary>
		/// Passes true for ownsPtr, so the new array takes ownership of ptr as the base class
		/// defines it.
		/// </summary>
		public UIntPtrArray(IntPtr ptr, int count) : this(ptr, count, true)
		{
		}

		public UIntPtrArray(IntPtr ptr, int count, bool ownsPtr)
			: base(ptr, count, ownsPtr)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrArray()")]
		public void CopyTo(int[] array, int arrayIndex, int realCount)
		{
			// Check arguments
			if (array == null) throw new ArgumentNullException("array");
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			if (realCount > Length) throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			// The sum is checked so that a large arrayIndex cannot wrap to a negative number and
			// slip past the length test.
			if (checked(arrayIndex + realCount) > array.Length) throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			// Copy data
			if (realCount != 0)
			{
				// When the instance pins a managed array, values are read from it starting at the
				// offset it was built with; otherwise they come from native memory.
				UIntPtr[] thisArray = (UIntPtr[])Array;
				int thisArrayIndex = ArrayIndex;
				if (thisArray != null)
				{
					for (int i = 0; i < realCount; i++)
					{
						// Narrowing is checked, so a stored value such as 3000000000 throws
						// OverflowException instead of turning negative.
						array[arrayIndex + i] = checked((int)(uint)thisArray[thisArrayIndex + i]);
					}
				}
				else
				{
					IntPtr ptr = Ptr;
					for (int i = 0; i < realCount; i++)
					{
						// The slot is read as a signed pointer and reinterpreted as unsigned
						// before narrowing, then ptr advances one pointer width.
						UIntPtr ph = unchecked((UIntPtr)(long)Marshal.ReadIntPtr(ptr));
						array[arrayIndex + i] = checked((int)(uint)ph);
						ptr = checked(ptr + IntPtr.Size);
					}
				}
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrValue()")]
		public int[] ToIntArray(int realCount)
		{
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			int[] array = new int[realCount];
			// CopyTo still rejects a realCount greater than Length, after the result array has
			// already been allocated.
			CopyTo(array, 0, realCount);
			return array;
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrValue()")]
		public void CopyTo(int[] array, int arrayIndex)
		{
			// Copies all Length elements, so array must have room for Length items from
			// arrayIndex.
			CopyTo(array, arrayIndex, Length);
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrArray()")]
		public int[] ToIntArray()
		{
			return ToIntArray(Length);
		}

		[Obsolete("Use ToUIntPtrValue()")]
		public int ToIntValue()
		{
			// The single value is narrowed with an overflow check, so anything above int.MaxValue
			// throws.
			return checked((int)(uint)ToValue());
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrArray()")]
		public void CopyTo(long[] array, int arrayIndex, int realCount)
		{
			// Check arguments
			if (array == null) throw new ArgumentNullException("array");
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			if (realCount > Length) throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			if (checked(arrayIndex + realCount) > array.Length) throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			// Copy data
			if (realCount != 0)
			{
				UIntPtr[] thisArray = (UIntPtr[])Array;
				int thisArrayIndex = ArrayIndex;
				if (thisArray != null)
				{
					for (int i = 0; i < realCount; i++)
					{
						// A value with its top bit set exceeds long.MaxValue and throws
						// OverflowException.
						array[arrayIndex + i] = checked((long)(ulong)thisArray[thisArrayIndex + i]);
					}
				}
				else
				{
					IntPtr ptr = Ptr;
					for (int i = 0; i < realCount; i++)
					{
						UIntPtr ph = unchecked((UIntPtr)(long)Marshal.ReadIntPtr(ptr));
						array[arrayIndex + i] = checked((long)(ulong)ph);
						ptr = checked(ptr + IntPtr.Size);
					}
				}
			}
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrArray()")]
		public long[] ToLongArray(int realCount)
		{
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			long[] array = new long[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrArray()")]
		public void CopyTo(long[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[Obsolete("Use ToUIntPtrArray()")]
		public long[] ToLongArray()
		{
			return ToLongArray(Length);
		}

		[Obsolete("Use ToUIntPtrArray()")]
		public long ToLongValue()
		{
			// Uses the same checked narrowing as ToIntValue, but to long.
			return checked((long)(ulong)ToValue());
		}
	}
}
