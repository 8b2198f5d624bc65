/*
 * Holds a block of pointer-sized slots for native calls and converts between it and managed int
 * and long arrays. The int and long constructors first run the static Alloc check, which validates
 * the range and allocates arrayCount * IntPtr.Size bytes. They then widen each value into its
 * slot. Reading back goes through CopyTo. It takes values from the base's managed Array when one
 * is present and otherwise walks native memory from Ptr. The To...Array methods allocate a result
 * and call CopyTo, and their parameterless overloads pass Length.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class IntPtrArray : ValueTypeArray<IntPtr>
	{
		/// <summary>
		/// Runs inside the base constructor argument, so a bad range throws before any native
		/// memory is taken. A null array counts as length zero, so only arrayCount 0 passes with
		/// it. For example, array length 4, arrayIndex 3 and arrayCount 2 give 5 &gt; 4, which
		/// throws.
		/// </summary>
		static IntPtr Alloc<T>(T[] array, int arrayIndex, int arrayCount)
		{
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "index is less than zero");
			}
			if (arrayCount < 0)
			{
				throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");
			}
			if (arrayIndex + arrayCount > ((array == null) ? 0 : array.Length))
			{
                throw new ArgumentException("arrayIndex plus arrayCount is greater than array length");
			}
			return NCore.Alloc(arrayCount * IntPtr.Size);
		}

		public IntPtrArray(int count)
			: base(count)
		{
		}


		public IntPtrArray(IntPtr[] array)
			: base(array)
		{
		}


		public IntPtrArray(IntPtr[] array, int arrayIndex, int arrayCount)
			: base(array, arrayIndex, arrayCount)
		{
		}


		public IntPtrArray(int[] array)
			: this(array, 0, (array == null) ? 0 : array.Length)
		{
		}


		public IntPtrArray(int[] array, int arrayIndex, int arrayCount)
			: base(Alloc(array, arrayIndex, arrayCount), arrayCount)
		{
			for (int i = 0; i < arrayCount; i++)
			{
				int value = array[arrayIndex + i];
				// Slot i sits at byte offset i * IntPtr.Size. The int is sign-extended, so -1
				// becomes an all-ones pointer value.
				Marshal.WriteIntPtr(_ptr, i * IntPtr.Size, (IntPtr)value);
			}
		}


		public IntPtrArray(int value, int count)
			: this((IntPtr)value, count)
		{
		}

		public IntPtrArray(long[] array)
			: this(array, 0, (array == null) ? 0 : array.Length)
		{
		}


		public IntPtrArray(long[] array, int arrayIndex, int arrayCount)
			: base(Alloc(array, arrayIndex, arrayCount), arrayCount)
		{
			for (int i = 0; i < arrayCount; i++)
			{
				long value = array[arrayIndex + i];
				// On a 32-bit process the long must fit in 32 bits, because converting a larger
				// long to IntPtr throws OverflowException.
				Marshal.WriteIntPtr(_ptr, i * IntPtr.Size, (IntPtr)value);
			}
		}


		public IntPtrArray(long value, int count)
			: this((IntPtr)value, count)
		{
		}


		public IntPtrArray(IntPtr ptr, int count)
			: this(ptr, count, true)
		{
		}


		public IntPtrArray(IntPtr ptr, int count, bool ownsPtr)
			: base(ptr, count, ownsPtr)
		{
		}


		/// <summary>
		/// Copies the first realCount elements into array starting at arrayIndex. realCount may be
		/// less than Length but not more. For example, Length 4, realCount 3 and arrayIndex 2 need
		/// array.Length of at least 5.
		/// </summary>
		public void CopyTo(int[] array, int arrayIndex, int realCount)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			if (realCount > Length)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			}
			// checked makes arrayIndex + realCount throw OverflowException instead of wrapping to
			// a negative sum that would pass the room test.
			checked
			{
				if (arrayIndex + realCount > array.Length)
				{
					throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
				}
				if (realCount == 0)
				{
					return;
				}
				// When the base exposes a managed Array, elements are taken from it starting at
				// ArrayIndex rather than from native memory.
				IntPtr[] sourceArray = (IntPtr[])(object)Array;
				int sourceIndex = ArrayIndex;
				if (sourceArray != null)
				{
					for (int i = 0; i < realCount; i++)
					{
						array[arrayIndex + i] = (int)sourceArray[sourceIndex + i];
					}
					return;
				}
				// Otherwise the slots are read from Ptr, advancing IntPtr.Size bytes per element.
				IntPtr intPtr = Ptr;
				for (int j = 0; j < realCount; j++)
				{
					IntPtr value = (IntPtr)Marshal.ReadIntPtr(intPtr).ToInt64();
					array[arrayIndex + j] = (int)value;
					intPtr = (IntPtr)((long)intPtr + IntPtr.Size);
				}
			}
		}


		/// <summary>
		/// Sizes the result to realCount, so ToIntArray(2) on a four-element array returns the
		/// first two values.
		/// </summary>
		public int[] ToIntArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			int[] array = new int[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}


		public void CopyTo(int[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}


		public int[] ToIntArray()
		{
			return ToIntArray(Length);
		}


		public int ToIntValue()
		{
			return (int)ToValue();
		}


		/// <summary>
		/// Uses the same checks and the same two sources as the int overload. Each pointer-sized
		/// value is widened to long, so nothing is lost on either process width.
		/// </summary>
		public void CopyTo(long[] array, int arrayIndex, int realCount)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			if (realCount > Length)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			}
			checked
			{
				if (arrayIndex + realCount > array.Length)
				{
					throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
				}
				if (realCount == 0)
				{
					return;
				}
				IntPtr[] sourceArray = (IntPtr[])(object)Array;
				int sourceIndex = ArrayIndex;
				if (sourceArray != null)
				{
					for (int i = 0; i < realCount; i++)
					{
						array[arrayIndex + i] = (long)sourceArray[sourceIndex + i];
					}
					return;
				}
				IntPtr intPtr = Ptr;
				for (int j = 0; j < realCount; j++)
				{
					IntPtr value = (IntPtr)Marshal.ReadIntPtr(intPtr).ToInt64();
					array[arrayIndex + j] = (long)value;
					intPtr = (IntPtr)((long)intPtr + IntPtr.Size);
				}
			}
		}


		public long[] ToLongArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			long[] array = new long[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}


		public void CopyTo(long[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}


		public long[] ToLongArray()
		{
			return ToLongArray(Length);
		}


		public long ToLongValue()
		{
			return (long)ToValue();
		}
	}
}
