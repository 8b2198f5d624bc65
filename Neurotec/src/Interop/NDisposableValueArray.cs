/*
 * Wraps a native memory block of TNative structures and presents it as managed T values,
 * converting each element through the toStruct delegate when it is read. Elements are reached by
 * stepping a pointer by _elementSize, which is the marshalled size of TNative given to the base.
 * When the array owns its values, Dispose passes every element to the dispose delegate before the
 * base disposal runs. The constructor that takes a managed T[] fills the block through the create
 * delegate and marks the values as owned.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public unsafe sealed class NDisposableValueArray<T, TNative> : NativeArray<T>
		where T : struct
		where TNative : struct
	{
		/// <summary>
		/// When true, Dispose hands each element to _dispose before base disposal. Each constructor
		/// sets it, directly or through its ownsValues argument.
		/// </summary>
		private Boolean _ownsValues;

		private NCore.NativeStructToStruct<T, TNative> _toStruct;
		private NCore.DisposeNativeStruct<TNative> _dispose;

		/// <summary>
		/// Allocates room for count elements without owning their contents, so Dispose will not run
		/// the dispose delegate on them.
		/// </summary>
		public NDisposableValueArray(NCore.NativeStructToStruct<T, TNative> toStruct, NCore.DisposeNativeStruct<TNative> dispose, int count)
			: this(toStruct, dispose, count, false)
		{
		}

		/// <summary>
		/// A null array gives a count of 0, so no block is allocated and the loop does not run.
		/// Each element is converted by create and written at the running pointer. With a 16-byte
		/// TNative and three elements, the writes land at offsets 0, 16 and 32.
		/// </summary>
		public NDisposableValueArray(NCore.NativeStructToStruct<T, TNative> toStruct, NCore.CreateNativeStruct<T, TNative> create, NCore.DisposeNativeStruct<TNative> dispose, T[] array)
			: this(toStruct, dispose, array == null ? 0 : array.Length, true)
		{
			var ptr = _ptr;
			for (int i = 0; i < Length; i++)
			{
				TNative value;
				create.Invoke(array[i], out value);
				// false tells the marshaller not to free an existing structure at ptr, because the
				// slot was only just allocated.
				Marshal.StructureToPtr(value, ptr, false);
				ptr += (int)_elementSize;
			}
		}

		/// <summary>
		/// The delegates are checked only after the base constructor has run. A count of 0 skips
		/// allocation, so _ownsPtr is not set here.
		/// </summary>
		public NDisposableValueArray(NCore.NativeStructToStruct<T, TNative> toStruct, NCore.DisposeNativeStruct<TNative> dispose, int count, Boolean ownsValues)
			: base(count, Marshal.SizeOf(typeof(TNative)))
		{
			if (toStruct == null)
			{
				throw new ArgumentNullException("toStruct");
			}
			if (dispose == null)
			{
				throw new ArgumentNullException("dispose");
			}

			if (count != 0)
			{
				_ptr = NCore.CAlloc(NativeSize);
				_ownsPtr = true;
			}

			_ownsValues = ownsValues;
			_toStruct = toStruct;
			_dispose = dispose;
		}

		/// <summary>
		/// Wraps an existing pointer and takes ownership of both the block and the element
		/// contents.
		/// </summary>
		public NDisposableValueArray(NCore.NativeStructToStruct<T, TNative> toStruct, NCore.DisposeNativeStruct<TNative> dispose, IntPtr ptr, int count)
			: this(toStruct, dispose, ptr, count, true, true)
		{
		}

		/// <summary>
		/// ownsPtr goes to the base, while ownsValues alone decides whether elements are disposed.
		/// </summary>
		public NDisposableValueArray(NCore.NativeStructToStruct<T, TNative> toStruct, NCore.DisposeNativeStruct<TNative> dispose, IntPtr ptr, int count, Boolean ownsPtr, Boolean ownsValues)
			: base(ptr, count, ownsPtr, Marshal.SizeOf(typeof(TNative)))
		{
			if (toStruct == null)
			{
				throw new ArgumentNullException("toStruct");
			}
			if (dispose == null)
			{
				throw new ArgumentNullException("dispose");
			}

			_ownsValues = ownsValues;
			_toStruct = toStruct;
			_dispose = dispose;
		}

		/// <summary>
		/// The loop reads elements out of the block, so it runs before base.Dispose(disposing). It
		/// runs whatever the value of disposing.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (_ownsValues)
			{
				IntPtr ptr = _ptr;
				Type type = typeof(TNative);
				for (int i = 0; i < Length; i++)
				{
					// PtrToStructure yields a managed copy, and the dispose delegate receives that
					// copy by ref.
					TNative value = (TNative)Marshal.PtrToStructure(ptr, type);
					_dispose(ref value);
					ptr += (int)_elementSize;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// realCount may not exceed Length and must fit after arrayIndex in the target. With Length
		/// 5, array.Length 4 and arrayIndex 1, a realCount of 3 passes (1 + 3 = 4) and 4 throws.
		/// Values are stored through SetValue, so the target's element type must accept T.
		/// </summary>
		public override void CopyTo(Array array, int arrayIndex, int realCount)
		{
			Check();

			if (array == null)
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
			if ((arrayIndex + realCount) > array.Length)
			{
				throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			}

			IntPtr ptr = _ptr;
			Type type = typeof(TNative);
			for (int i = 0; i < realCount; i++)
			{
				TNative value = (TNative)Marshal.PtrToStructure(ptr, type);
				array.SetValue(_toStruct(ref value), arrayIndex + i);
				ptr += (int)_elementSize;
			}
		}

		/// <summary>
		/// Same bounds rules as the Array overload, without the rank check, storing directly into
		/// the typed array.
		/// </summary>
		public override void CopyTo(T[] array, int arrayIndex, int realCount)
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
			if ((arrayIndex + realCount) > array.Length)
			{
				throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			}

			IntPtr ptr = _ptr;
			Type type = typeof(TNative);
			for (int i = 0; i < realCount; i++)
			{
				TNative value = (TNative)Marshal.PtrToStructure(ptr, type);
				array[arrayIndex + i] = _toStruct(ref value);
				ptr += (int)_elementSize;
			}
		}

		/// <summary>
		/// A realCount of 0 yields an empty array. A realCount above Length makes CopyTo throw.
		/// </summary>
		public override T[] ToArray(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}

			T[] array = new T[realCount];
			CopyTo(array, 0, realCount);
			return array;
		}

		/// <summary>
		/// Throws whenever Length is not exactly 1, including when it is 0.
		/// </summary>
		public override T ToValue()
		{
			if (Length != 1)
			{
				throw new InvalidOperationException("NObjectArray contains more than one element");
			}

			TNative value = (TNative)Marshal.PtrToStructure(_ptr, typeof(TNative));
			return _toStruct(ref value);
		}
	}
}
