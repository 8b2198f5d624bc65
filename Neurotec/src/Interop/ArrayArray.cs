/*
 * Stores a native block of pointer-sized slots, each holding the handle of a native NArray or
 * zero, and converts between that block and managed System.Array[] values. Building from managed
 * arrays converts each element with NArray.FromArray and keeps an extra reference on its handle.
 * Reading back wraps each non-zero handle briefly and converts it with NArray.ToArray, mapping
 * zero slots to null. The pointer, count and ownership flags are passed to the NObjectArrayBase
 * constructor.
 */
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class ArrayArray : NObjectArrayBase, INativeArray<System.Array>
	{
		public ArrayArray(int count) :
			this(count, true)
		{
		}

		public ArrayArray(System.Array[] array)
			: this((array != null) ? array.Length : 0, true)
		{
			// Each non-null element gets an NObject.Ref on its raw handle before the temporary
			// NArray wrapper is disposed, so the slot still holds a reference once the wrapper is
			// gone; null elements store zero. The pointer advances by IntPtr.Size, so in a 64-bit
			// process three elements land at byte offsets 0, 8 and 16.
			if (array != null)
			{
				var ptr = _ptr;
				for (int i = 0; i < Length; i++)
				{
					System.IntPtr valuePtr;
					if (array[i] != null)
					{
						using (var value = Neurotec.NArray.FromArray(array[i]))
						{
							valuePtr = value.SafeHandle.DangerousGetHandle();
							NObject.Ref(valuePtr);
						}
					}
					else
					{
						valuePtr = System.IntPtr.Zero;
					}
					System.Runtime.InteropServices.Marshal.WriteIntPtr(ptr, valuePtr);
					ptr = (System.IntPtr)((long)ptr + System.IntPtr.Size);
				}
			}
		}

		public ArrayArray(int count, bool ownsHandles)
			: base(count, ownsHandles)
		{
		}

		public ArrayArray(System.IntPtr ptr, int count) :
			this(ptr, count, true, true)
		{
		}

		public ArrayArray(System.IntPtr ptr, int count, bool ownsPtr, bool ownsHandles)
			: base(ptr, count, ownsPtr, ownsHandles)
		{
		}

		#region Abstract implementation

		protected override System.Array ToArrayInternal(int realCount)
		{
			return ToArray(realCount);
		}

		protected override object ToValueInternal()
		{
			return ToValue();
		}

		#endregion

		#region Public Methods
		public override void CopyTo(System.Array array, int arrayIndex, int realCount)
		{
			Check();
			if (array == null)
				throw new System.ArgumentNullException("array");
			if (array.Rank != 1)
				throw new System.RankException("array is multidimensional");
			if (arrayIndex < 0)
				throw new System.ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (realCount < 0)
				throw new System.ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			// realCount may be below Length to copy only a prefix; with Length 5, realCount 2,
			// arrayIndex 3 and a 4-element target, 3 + 2 = 5 > 4 throws ArgumentException.
			if (realCount > Length)
				throw new System.ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			if (checked((arrayIndex + realCount)) > array.Length)
				throw new System.ArgumentException("arrayIndex + realCount is greater than array.Length");
			var ptr = _ptr;
			for (int i = 0; i < realCount; i++)
			{
				var valuePtr = Marshal.ReadIntPtr(ptr);
				if (valuePtr == System.IntPtr.Zero)
				{
					array.SetValue(null, checked((arrayIndex + i)));
				}
				else
				{
					// The wrapper exists only for the conversion and is disposed right after the
					// managed copy is made.
					using (var value = Neurotec.NObject.FromHandle<Neurotec.NArray>(valuePtr, false, false))
					{
						array.SetValue(Neurotec.NArray.ToArray(value), checked((arrayIndex + i)));
					}
				}
				ptr = (System.IntPtr)((long)ptr + System.IntPtr.Size);
			}
		}

		/// <summary>
		/// Same walk as the System.Array overload, but assigns by index with no rank check, since a
		/// System.Array[] is always one-dimensional.
		/// </summary>
		public void CopyTo(System.Array[] array, int arrayIndex, int realCount)
		{
			Check();
			if (array == null)
				throw new System.ArgumentNullException("array");
			if (arrayIndex < 0)
				throw new System.ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (realCount < 0)
				throw new System.ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			if (realCount > Length)
				throw new System.ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			if (checked((arrayIndex + realCount)) > array.Length)
				throw new System.ArgumentException("arrayIndex + realCount is greater than array.Length");
			var ptr = _ptr;
			for (int i = 0; i < realCount; i++)
			{
				var valuePtr = Marshal.ReadIntPtr(ptr);
				if (valuePtr == System.IntPtr.Zero)
				{
					array[checked((arrayIndex + i))] = null;
				}
				else
				{
					using (var value = Neurotec.NObject.FromHandle<Neurotec.NArray>(valuePtr, false, false))
					{
						array[checked((arrayIndex + i))] = Neurotec.NArray.ToArray(value);
					}
				}
				ptr = (System.IntPtr)((long)ptr + System.IntPtr.Size);
			}
		}

		public System.Array[] ToArray(int realCount)
		{
			// Negative counts get a named ArgumentOutOfRangeException here instead of the
			// OverflowException the array allocation would raise.
			if (realCount < 0)
				throw new System.ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			var array = new System.Array[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}

		public void CopyTo(System.Array[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}

		public System.Array[] ToArray()
		{
			return ToArray(Length);
		}

		public System.Array ToValue()
		{
			// Any length other than exactly 1 throws, including an empty array; a zero slot yields
			// null.
			if (Length != 1)
				throw new System.InvalidOperationException("NObjectArray contains more than one element");
			var valuePtr = System.Runtime.InteropServices.Marshal.ReadIntPtr(_ptr);
			if (valuePtr == System.IntPtr.Zero)
				return null;
			using (var value = Neurotec.NObject.FromHandle<Neurotec.NArray>(valuePtr, false, false))
			{
				return Neurotec.NArray.ToArray(value);
			}
		}
		#endregion
	}
}
