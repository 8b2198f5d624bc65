/*
 * Holds native arrays of marshaled structs whose elements may carry resources that need a per-type
 * dispose routine. The non-generic class works from System.Type values and reflected static
 * methods (create, toStruct, dispose); its public constructors look these up in NTypeMap. The
 * generic class takes delegates instead. Both allocate zero-filled memory through CAlloc when
 * count is nonzero and can fill it by turning managed values into native structs. They turn
 * elements back into managed values on CopyTo and ToValue. On Dispose, if they own the values,
 * they read each element and pass it to the dispose routine before base disposal. The element
 * stride is Marshal.SizeOf of the native type.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	public sealed class DisposableValueTypeArray : NativeArray
	{
		/// <summary>
		/// Managed element type, used to create the arrays that ToArrayInternal returns.
		/// </summary>
		private readonly Type _type;
		/// <summary>
		/// Layout used to read and write each element in native memory.
		/// </summary>
		private readonly Type _nativeType;
		/// <summary>
		/// When true, Dispose runs _dispose on every element.
		/// </summary>
		private readonly bool _ownsValues;
		/// <summary>
		/// Static method that turns a native struct into its managed value; it is invoked with a
		/// null target.
		/// </summary>
		private readonly MethodInfo _toStruct;
		private readonly MethodInfo _dispose;

		/// <summary>
		/// Runs inside the base constructor arguments, so the null checks happen before the base is
		/// built; only nativeType sets the size.
		/// </summary>
		private static int GetElementSize(Type type, Type nativeType)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (nativeType == null)
			{
				throw new ArgumentNullException("nativeType");
			}
			return Marshal.SizeOf(nativeType);
		}

		/// <summary>
		/// For each element, create is invoked with the managed value and a fresh native struct.
		/// Reflection writes a by-ref argument back into the argument array, so the filled struct
		/// is read from param[1]. StructureToPtr is given false because the target memory is new
		/// and holds no old structure to free.
		/// </summary>
		internal DisposableValueTypeArray(Type type, Type nativeType, MethodInfo create, MethodInfo toStruct, MethodInfo dispose, Array array)
			: this(type, nativeType, toStruct, dispose, array == null ? 0 : array.Length, true)
		{
			if (array != null)
			{
				IntPtr tempPtr = _ptr;
				// Length here equals array.Length, since that was the count passed down the chain.
				for (int i = 0; i < Length; i = checked(i + 1))
				{
					Object value = Activator.CreateInstance(nativeType);
					var param = new Object[] { array.GetValue(i), value };
					create.Invoke(null, param);
					value = param[1];
					Marshal.StructureToPtr(value, tempPtr, false);
					tempPtr = (IntPtr)checked(tempPtr.ToInt64() + _elementSize);
				}
			}
		}

		/// <summary>
		/// With count 0 nothing is allocated; otherwise the buffer is Length * element size bytes,
		/// zero-filled, and owned by this array.
		/// </summary>
		internal DisposableValueTypeArray(Type type, Type nativeType, MethodInfo toStruct, MethodInfo dispose, int count, bool ownsValues)
			: base(count, GetElementSize(type, nativeType))
		{
			if (count != 0)
			{
				_ptr = NCore.CAlloc(NativeSize);
				_ownsPtr = true;
			}
			_ownsValues = ownsValues;
			_type = type;
			_nativeType = nativeType;
			_toStruct = toStruct;
			_dispose = dispose;
		}

		/// <summary>
		/// Wraps existing memory; ownership of the pointer is passed to the base, and ownership of
		/// the elements is kept here.
		/// </summary>
		internal DisposableValueTypeArray(Type type, Type nativeType, MethodInfo toStruct, MethodInfo dispose, IntPtr ptr, int count, bool ownsPtr, bool ownsValues)
			: base(ptr, count, ownsPtr, GetElementSize(type, nativeType))
		{
			_ownsValues = ownsValues;
			_type = type;
			_nativeType = nativeType;
			_toStruct = toStruct;
			_dispose = dispose;
		}

		public DisposableValueTypeArray(Type type, Type nativeType, int count)
			: this(type, nativeType, count, true)
		{
		}

		/// <summary>
		/// All three routines for the type pair come from NTypeMap; the new array owns both buffer
		/// and values.
		/// </summary>
		public DisposableValueTypeArray(Type type, Type nativeType, Array array)
			: this(type, nativeType, NTypeMap.GetDisposableStructCreateMethod(type, nativeType), NTypeMap.GetDisposableStructToStructMethod(type, nativeType), NTypeMap.GetDisposableStructDisposeMethod(type, nativeType), array)
		{
		}

		public DisposableValueTypeArray(Type type, Type nativeType, int count, bool ownsValues)
			: this(type, nativeType, NTypeMap.GetDisposableStructToStructMethod(type, nativeType), NTypeMap.GetDisposableStructDisposeMethod(type, nativeType), count, ownsValues)
		{
		}

		/// <summary>
		/// Takes ownership of both the pointer and the values in it.
		/// </summary>
		public DisposableValueTypeArray(Type type, Type nativeType, IntPtr ptr, int count)
			: this(type, nativeType, ptr, count, true, true)
		{
		}

		public DisposableValueTypeArray(Type type, Type nativeType, IntPtr ptr, int count, bool ownsPtr, bool ownsValues)
			: this(type, nativeType, NTypeMap.GetDisposableStructToStructMethod(type, nativeType), NTypeMap.GetDisposableStructDisposeMethod(type, nativeType), ptr, count, ownsPtr, ownsValues)
		{
		}

		/// <summary>
		/// Runs whatever the disposing flag is. Each element is read as a fresh boxed struct and
		/// passed to _dispose, and all of this happens before base.Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_ownsValues)
			{
				IntPtr tempPtr = _ptr;
				for (int i = 0; i < Length; i++)
				{
					Object value = Marshal.PtrToStructure(tempPtr, _nativeType);
					_dispose.Invoke(null, new Object[] { value });
					tempPtr = (IntPtr)(tempPtr.ToInt64() + _elementSize);
				}
			}
			base.Dispose(disposing);
		}

		protected override Array ToArrayInternal(int realCount)
		{
			if (realCount < 0)
			{
				throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			}
			// The result has the managed element type, not the native one.
			Array result = Array.CreateInstance(_type, realCount);
			CopyTo(result, 0, realCount);
			return result;
		}

		protected override Object ToValueInternal()
		{
			// Throws for any Length other than 1, including 0.
			if (Length != 1)
			{
				throw new InvalidOperationException("NDisposableValueArray contains more than one element");
			}
			Object value = Marshal.PtrToStructure(_ptr, _nativeType);
			return _toStruct.Invoke(null, new Object[] { value });
		}

		/// <summary>
		/// Check() runs before any argument check. Rank 1 is required because each element is
		/// stored with a single index through SetValue.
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
			// Checked, so an overflowing sum throws instead of slipping past the bound.
			if (checked(arrayIndex + realCount) > array.Length)
			{
				throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			}
			IntPtr tempPtr = _ptr;
			for (int i = 0; i < realCount; i = checked(i + 1))
			{
				Object value = Marshal.PtrToStructure(tempPtr, _nativeType);
				// Each native element goes through _toStruct, and the result is boxed into the
				// target array.
				array.SetValue(_toStruct.Invoke(null, new Object[] { value }), checked(arrayIndex + i));
				tempPtr = (IntPtr)checked(tempPtr.ToInt64() + _elementSize);
			}
		}
	}

	/// <summary>
	/// Typed counterpart that takes delegates instead of reflected methods; every constructor path
	/// rejects null toStruct or dispose delegates.
	/// </summary>
	public sealed class DisposableValueTypeArray<T, TNative> : NativeArray<T> where T : struct where TNative : struct
	{
		private readonly bool _ownsValues;
		/// <summary>
		/// Turns a native element (passed by ref) into its managed value.
		/// </summary>
		private readonly NTypes.NativeStructToStruct<T, TNative> _toStruct;
		/// <summary>
		/// Releases what one native element holds; it is called only when _ownsValues is set.
		/// </summary>
		private readonly NTypes.DisposeNativeStruct<TNative> _dispose;

		public DisposableValueTypeArray(NTypes.NativeStructToStruct<T, TNative> toStruct, NTypes.DisposeNativeStruct<TNative> dispose, int count)
			: this(toStruct, dispose, count, true)
		{
		}

		/// <summary>
		/// Each managed value is turned into a native struct through the out parameter of create,
		/// then copied into its slot.
		/// </summary>
		public DisposableValueTypeArray(NTypes.NativeStructToStruct<T, TNative> toStruct, NTypes.CreateNativeStruct<T, TNative> create, NTypes.DisposeNativeStruct<TNative> dispose, T[] array)
			: this(toStruct, dispose, array == null ? 0 : array.Length, true)
		{
			if (array != null)
			{
				IntPtr tempPtr = _ptr;
				for (int i = 0; i < Length; i = checked(i + 1))
				{
					TNative value;
					create(array[i], out value);
					Marshal.StructureToPtr(value, tempPtr, false);
					tempPtr = (IntPtr)checked(tempPtr.ToInt64() + _elementSize);
				}
			}
		}

		public DisposableValueTypeArray(NTypes.NativeStructToStruct<T, TNative> toStruct, NTypes.DisposeNativeStruct<TNative> dispose, int count, bool ownsValues)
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

		public DisposableValueTypeArray(NTypes.NativeStructToStruct<T, TNative> toStruct, NTypes.DisposeNativeStruct<TNative> dispose, IntPtr ptr, int count)
			: this(toStruct, dispose, ptr, count, true, true)
		{
		}

		public DisposableValueTypeArray(NTypes.NativeStructToStruct<T, TNative> toStruct, NTypes.DisposeNativeStruct<TNative> dispose, IntPtr ptr, int count, bool ownsPtr, bool ownsValues)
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
		/// _dispose gets a ref to a local copy read from memory; any change it makes to that copy
		/// is not written back.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_ownsValues)
			{
				IntPtr iptr = _ptr;
				Type type = typeof(TNative);
				for (int i = 0; i < Length; i++)
				{
					TNative value = (TNative)Marshal.PtrToStructure(iptr, type);
					_dispose(ref value);
					iptr = (IntPtr)(iptr.ToInt64() + _elementSize);
				}
			}
			base.Dispose(disposing);
		}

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
			if (checked(arrayIndex + realCount) > array.Length)
			{
				throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			}
			IntPtr iptr = _ptr;
			Type type = typeof(TNative);
			for (int i = 0; i < realCount; i = checked(i + 1))
			{
				TNative value = (TNative)Marshal.PtrToStructure(iptr, type);
				array.SetValue(_toStruct(ref value), checked(arrayIndex + i));
				iptr = (IntPtr)checked(iptr.ToInt64() + _elementSize);
			}
		}

		/// <summary>
		/// Typed overload: same checks and stride as the Array version, but it stores straight into
		/// T[] without SetValue.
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
			if (checked(arrayIndex + realCount) > array.Length)
			{
				throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			}
			IntPtr iptr = _ptr;
			Type type = typeof(TNative);
			for (int i = 0; i < realCount; i = checked(i + 1))
			{
				TNative value = (TNative)Marshal.PtrToStructure(iptr, type);
				array[checked(arrayIndex + i)] = _toStruct(ref value);
				iptr = (IntPtr)checked(iptr.ToInt64() + _elementSize);
			}
		}

		public override T ToValue()
		{
			// Length 0 throws here too.
			if (Length != 1)
			{
				throw new InvalidOperationException("NObjectArray contains more than one element");
			}
			TNative value = (TNative)Marshal.PtrToStructure(_ptr, typeof(TNative));
			return _toStruct(ref value);
		}
	}
}
