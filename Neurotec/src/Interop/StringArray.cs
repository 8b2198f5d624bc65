/*
 * Holds a native array of string handles and converts it to and from managed strings. Construction
 * from string[] creates each handle through a temporary NStringWrapper and stores a duplicate, so
 * the wrapper can be disposed at once. When _ownsHandles is set, Dispose frees the element handles
 * with NTypes.FreeStringElements, then lets the base free the block. Reading wraps each non-zero
 * handle in an HNString created with false and disposed right after ToString. Zero handles map to
 * null.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class StringArray : NativeArray<string>
	{
		/// <summary>
		/// Controls whether the handles stored in the slots are freed on Dispose, separately from
		/// ownership of the block itself.
		/// </summary>
		private readonly bool _ownsHandles;

		public StringArray(int count)
			: this(count, true)
		{
		}


		public StringArray(string[] array)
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
					using (NStringWrapper nStringWrapper = new NStringWrapper(array[i]))
					{
						// The duplicate outlives the wrapper, whose own handle, pin and header go
						// away at the end of the using.
						value = nStringWrapper.Handle.DangerousDuplicate();
					}
				}
				Marshal.WriteIntPtr(intPtr, value);
				intPtr = (IntPtr)checked((long)intPtr + IntPtr.Size);
			}
		}


		public StringArray(int count, bool ownsHandles)
			: base(count, IntPtr.Size)
		{
			// A zero count leaves _ptr zero and unowned.
			if (count != 0)
			{
				_ptr = NCore.CAlloc(NativeSize);
				_ownsPtr = true;
			}
			_ownsHandles = ownsHandles;
		}


		public StringArray(IntPtr ptr, int count)
			: this(ptr, count, true, true)
		{
		}


		public StringArray(IntPtr ptr, int count, bool ownsPtr, bool ownsHandles)
			: base(ptr, count, ownsPtr, IntPtr.Size)
		{
			_ownsHandles = ownsHandles;
		}


		protected override void Dispose(bool disposing)
		{
			// Runs before base.Dispose, because FreeStringElements reads the slots from memory
			// that the base frees.
			if (_ownsHandles)
			{
				NTypes.FreeStringElements(_ptr, Length);
			}
			base.Dispose(disposing);
		}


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
						using (HNString hNString = new HNString(handle, false))
						{
							array.SetValue(hNString.ToString(), arrayIndex + i);
						}
					}
					intPtr = (IntPtr)((long)intPtr + IntPtr.Size);
				}
			}
		}


		/// <summary>
		/// Copies the first realCount strings. For example, Length 3, realCount 2 and arrayIndex 1
		/// fill array[1] and array[2], which needs array.Length of at least 3.
		/// </summary>
		public override void CopyTo(string[] array, int arrayIndex, int realCount)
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
						using (HNString hNString = new HNString(handle, false))
						{
							array[arrayIndex + i] = hNString.ToString();
						}
					}
					intPtr = (IntPtr)((long)intPtr + IntPtr.Size);
				}
			}
		}


		public override string ToValue()
		{
			// Exactly one element is required; a zero handle yields null.
			if (Length != 1)
			{
				throw new InvalidOperationException("NStringArray contains more than one element");
			}
			IntPtr intPtr = Marshal.ReadIntPtr(_ptr);
			if (intPtr == IntPtr.Zero)
			{
				return null;
			}
			using (HNString hNString = new HNString(intPtr, false))
			{
				return hNString.ToString();
			}
		}
	}
}
