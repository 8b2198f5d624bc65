/*
 * Bridges managed object arrays and native arrays of value handles. The object[] constructor
 * converts each non-null element with NValue.FromObject and stores its handle with an added
 * reference. NObjectArrayBase releases those references on Dispose when handles are owned. Reading
 * through CopyTo, ToArray or ToValue wraps each non-zero handle as an NValue just long enough to
 * convert it back with NValue.ToObject. Zero handles map to null.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class ObjectArray : NObjectArrayBase, INativeArray<object>
	{
		public ObjectArray(int count)
			: this(count, true)
		{
		}


		/// <summary>
		/// Passes ownsHandles true, so the references added below are released on Dispose.
		/// </summary>
		public ObjectArray(object[] array)
			: this((array != null) ? array.Length : 0, true)
		{
			if (array == null)
			{
				return;
			}
			IntPtr intPtr = _ptr;
			for (int i = 0; i < Length; i = checked(i + 1))
			{
				IntPtr value;
				if (array[i] == null)
				{
					value = IntPtr.Zero;
				}
				else
				{
					using (NValue nValue = NValue.FromObject(array[i]))
					{
						value = nValue.SafeHandle.DangerousGetHandle();
						// The reference is taken before the using disposes the NValue, so the slot
						// keeps its own hold on the value.
						NObject.Ref(value);
					}
				}
				Marshal.WriteIntPtr(intPtr, value);
				intPtr = (IntPtr)checked((long)intPtr + IntPtr.Size);
			}
		}


		public ObjectArray(int count, bool ownsHandles)
			: base(count, ownsHandles)
		{
		}


		public ObjectArray(IntPtr ptr, int count)
			: this(ptr, count, true, true)
		{
		}


		public ObjectArray(IntPtr ptr, int count, bool ownsPtr, bool ownsHandles)
			: base(ptr, count, ownsPtr, ownsHandles)
		{
		}


		/// <summary>
		/// Routes the untyped base ToArray to the object-typed version below.
		/// </summary>
		protected override Array ToArrayInternal(int realCount)
		{
			return ToArray(realCount);
		}


		protected override object ToValueInternal()
		{
			return ToValue();
		}


		/// <summary>
		/// Accepts any one-dimensional array. SetValue throws when a converted value does not fit
		/// the array's element type.
		/// </summary>
		public override void CopyTo(Array array, int arrayIndex, int realCount)
		{
			Check();
			if ((object)array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (array.Rank != 1)
			{
				throw new RankException("array is multidimensional");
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
				IntPtr intPtr = _ptr;
				for (int i = 0; i < realCount; i++)
				{
					IntPtr handle = Marshal.ReadIntPtr(intPtr);
					if (handle == IntPtr.Zero)
					{
						array.SetValue(null, arrayIndex + i);
					}
					else
					{
						// The wrapper is disposed right after conversion, so only the converted
						// managed value leaves the loop.
						using (NValue nValue = NObject.FromHandle<NValue>(handle, false, false))
						{
							array.SetValue(NValue.ToObject(nValue), arrayIndex + i);
						}
					}
					intPtr = (IntPtr)((long)intPtr + IntPtr.Size);
				}
			}
		}


		/// <summary>
		/// Same steps as the Array overload, but assigns into object[] directly instead of calling
		/// SetValue.
		/// </summary>
		public void CopyTo(object[] array, int arrayIndex, int realCount)
		{
			Check();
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
				IntPtr intPtr = _ptr;
				for (int i = 0; i < realCount; i++)
				{
					IntPtr handle = Marshal.ReadIntPtr(intPtr);
					if (handle == IntPtr.Zero)
					{
						array[arrayIndex + i] = null;
					}
					else
					{
						using (NValue nValue = NObject.FromHandle<NValue>(handle, false, false))
						{
							array[arrayIndex + i] = NValue.ToObject(nValue);
						}
					}
					intPtr = (IntPtr)((long)intPtr + IntPtr.Size);
				}
			}
		}


		/// <summary>
		/// Sizes the result to realCount, taking the first realCount slots.
		/// </summary>
		public new object[] ToArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			object[] array = new object[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}


		public void CopyTo(object[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex, Length);
		}


		public new object[] ToArray()
		{
			return ToArray(Length);
		}


		/// <summary>
		/// Requires exactly one element; a zero handle yields null.
		/// </summary>
		public new object ToValue()
		{
			if (Length != 1)
			{
				throw new InvalidOperationException("NObjectArray contains more than one element");
			}
			IntPtr intPtr = Marshal.ReadIntPtr(_ptr);
			if (intPtr == IntPtr.Zero)
			{
				return null;
			}
			using (NValue nValue = NObject.FromHandle<NValue>(intPtr, false, false))
			{
				return NValue.ToObject(nValue);
			}
		}
	}
}
