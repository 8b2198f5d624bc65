using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	/// <summary>
	/// Class for working with an array of NETvalues from .NET.
	/// </summary>
	///
	/// <seealso cref="Neurotec.Interop.NArray" />
	public class NValueArray : NArray
	{
		/// <summary>
		/// The type of elements in this instance.
		/// </summary>
		private Type _type;

		/// <summary>
		/// Underlying .NET array, or a converted copy of it
		/// if underlying array has a different element type.
		/// </summary>
		private Array _array;

		/// <summary>
		/// .NET array index to start copying array at.
		/// </summary>
		private int _arrayIndex;

		/// <summary>
		/// The array length.
		/// </summary>
		private int _arrayCount;

		/// <summary>
		/// Boxed value.
		/// </summary>
		private object _value;

		/// <summary>
		/// Pinned handle to value.
		/// </summary>
		private GCHandle _handle;

		/// <summary>
		/// A null array yields element size 0, giving an empty instance with no pinned storage.
		/// </summary>
		private static int GetElementSize(Array array)
		{
			if (array == null) return 0;
			if (array.Rank != 1) throw new RankException("array is multidimensional");
			Type arrayElementType = array.GetType().GetElementType();
			// Jagged arrays are rejected because their elements are references, not inline data
			// that can be pinned and handed to native code.
			if (arrayElementType.IsArray) throw new ArgumentException("array is array of arrays", "array");
			return GetElementSize(arrayElementType);
		}

		private static int GetElementSize(object value)
		{
			if (value == null) throw new ArgumentNullException("value");
			return GetElementSize(value.GetType());
		}

		private static int GetElementSize(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			return NCore.GetNativeSize(type);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="type">
		/// The type of elements in this instance.
		/// </param>
		/// <param name="count">
		/// Length of the new instance.
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>type</c> is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>type</c> is <see langword="void" />.
		/// </exception>
		public NValueArray(Type type, int count) : this(Array.CreateInstance(type, count)) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="array">
		/// Underlying .NET array.
		/// </param>
		///
		/// <exception cref="ArgumentException">
		/// Thrown when <c>array</c> is multidimensional or if is array of array.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown if element type is <see langword="null" />.
		/// </exception>
		public NValueArray(Array array) : this(array, 0, array == null ? 0 : array.Length) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="array">
		/// Underlying .NET array.
		/// </param>
		/// <param name="arrayIndex">
		/// Index of underlying .NET array to start array at.
		/// </param>
		/// <param name="arrayCount">
		/// Count of elements in underlying .NET array to use.
		/// </param>
		///
		/// <exception cref="ArgumentException">
		/// Thrown when <c>array</c> is multidimensional or if is array of array.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>array</c> region from <c>arrayIndex</c> thru <c>arrayCount</c> is exceeding array length.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown if element type is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when <c>arrayIndex</c> or <c>arrayCount</c> are less than zero.
		/// </exception>
		public NValueArray(Array array, int arrayIndex, int arrayCount)
				: base(arrayCount, GetElementSize(array))
		{
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "index is less than zero");
			if (arrayCount < 0) throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");
			// A null array counts as length 0, so only arrayIndex 0 with arrayCount 0 passes for
			// it.
			if (arrayIndex + arrayCount > (array == null ? 0 : array.Length))
				throw new ArgumentException("arrayIndex plus arrayCount is greater than array length");

			_type = array == null ? null : array.GetType().GetElementType();
			Type nativeType = _type == null ? null : NCore.GetNativeType(_type);
			// Element types whose native type differs are copied into an int buffer; only enums
			// and bool are converted, anything else throws.
			if (nativeType != _type)
			{
				if (_type.IsEnum)
				{
					int[] convertedArray = new int[arrayCount];
					for (int i = 0; i < arrayCount; i++)
					{
						// The converted buffer holds only the chosen slice, so _arrayIndex stays 0
						// for it; for example index 2 and count 3 gives a 3-element int[].
						convertedArray[i] = Convert.ToInt32(array.GetValue(arrayIndex + i));
					}
					_array = convertedArray;
				}
				else if (_type == typeof(bool))
				{
					int[] convertedArray = new int[arrayCount];
					for (int i = 0; i < arrayCount; i++)
					{
						// true becomes 1 and false becomes 0, matching the int form read back in
						// ToValueInternal and CopyTo.
						convertedArray[i] = ((bool)array.GetValue(arrayIndex + i) == true) ? 1 : 0;
					}
					_array = convertedArray;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
			else
			{
				// Same-type arrays are pinned in place rather than copied, so native writes
				// through Ptr reach the caller's array directly.
				_array = array;
				_arrayIndex = arrayIndex;
			}
			_arrayCount = arrayCount;
			if (_array != null)
			{
				// The pin keeps the GC from moving the array while native code holds _ptr; it is
				// released in Dispose.
				_handle = GCHandle.Alloc(_array, GCHandleType.Pinned);
				// The pointer is moved to the first used element; for example index 3 with 4-byte
				// elements gives an offset of 12 bytes.
				_ptr = (IntPtr)checked((long)_handle.AddrOfPinnedObject() + ((long)_arrayIndex * _elementSize));
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="value">
		/// NETvalue set as value in this instance.
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>value</c> is <see langword="null" />.
		/// </exception>
		public NValueArray(object value)
			: base(1, GetElementSize(value))
		{
			_type = value.GetType();
			Type nativeType = NCore.GetNativeType(_type);
			if (nativeType != _type)
			{
				if (_type.IsEnum)
				{
					// The enum is stored as an Int32, so an enum whose value does not fit in an
					// int throws OverflowException here.
					_value = Convert.ToInt32(value);
				}
				else if (_type == typeof(bool))
				{
					_value = ((bool)value == true) ? 1 : 0;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
			else
			{
				_value = value;
			}
			// The pinned object is the boxed _value, so native writes change that box, and ToValue
			// reads the box back.
			_handle = GCHandle.Alloc(_value, GCHandleType.Pinned);
			_ptr = _handle.AddrOfPinnedObject();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="type">
		/// The type of elements in this instance.
		/// </param>
		/// <param name="ptr">
		/// Pointer to underlying native array.
		/// </param>
		/// <param name="count">
		/// Length of the <c>ptr</c> array.
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>type</c> is <see langword="null" />.
		/// </exception>
		public NValueArray(Type type, IntPtr ptr, int count)
			: this(type, ptr, count, true) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="type">
		/// The type of elements in this instance.
		/// </param>
		/// <param name="ptr">
		/// Pointer to underlying native array.
		/// </param>
		/// <param name="count">
		/// Length of the <c>ptr</c> array.
		/// </param>
		/// <param name="ownsPtr">
		/// If pointer specified does not own array, future changes int underlying array will be visible.
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>type</c> is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>type</c> is <see langword="void" />.
		/// </exception>
		public NValueArray(Type type, IntPtr ptr, int count, bool ownsPtr)
			: base(ptr, count, ownsPtr, GetElementSize(type))
		{
			// No managed storage is kept; reads copy from ptr on demand.
			_type = type;
		}

		/// <summary>
		/// Releases unmanaged resources used by this instance and, optionally, releases the managed resources also.
		/// </summary>
		///
		/// <param name='disposing'>
		/// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (_handle.IsAllocated)
			{
				// The pin is released before the base frees any owned pointer, and fields are
				// cleared so the pinned data can be collected.
				_handle.Free();
			}
			_value = null;
			_array = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Copies data from native array to new .NET array with given length.
		/// </summary>
		///
		/// <param name="realCount">
		/// Count of elements to be copied.
		/// </param>
		///
		/// <returns>
		/// New .NET array with data copied from native array.
		/// </returns>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Thrown when this instance can not be converted to an array.
		/// </exception>
		protected override Array ToArrayInternal(int realCount)
		{
			Check();

			// Returns the caller's own array, not a copy, only when the whole unconverted array is
			// used and all of it is requested; with a null element type the stored array (null) is
			// returned.
			if (_type == null || (_type == NCore.GetNativeType(_type) && _array != null && _arrayIndex == 0 && _arrayCount == _array.Length && realCount == _arrayCount))
				return _array;

			// The result has exactly realCount elements.
			Array array = Array.CreateInstance(_type, realCount);
			CopyTo(array, 0, realCount);
			return array;
		}

		/// <summary>
		/// Converts this instance to a NETvalue.
		/// </summary>
		///
		/// <returns>
		/// NETvalue converted from this instance.
		/// </returns>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Thrown when this instance can not be converted to a NETvalue.
		/// </exception>
		protected override object ToValueInternal()
		{
			// ToValue needs exactly one element; an empty instance also fails here.
			if (Length != 1) throw new InvalidOperationException("NValueArray contains more than one element");

			Type nativeType = NCore.GetNativeType(_type);
			// The three sources are tried in order: boxed single value, managed buffer, then
			// native memory behind Ptr.
			if (_value != null)
			{
				if (nativeType != _type)
				{
					if (_type.IsEnum)
					{
						// The stored int is turned back into the enum type the caller passed in.
						return Enum.ToObject(_type, (int)_value);
					}
					if (_type == typeof(bool))
					{
						return ((int)_value != 0);
					}
					throw new NotImplementedException();
				}
				return _value;
			}
			if (_array != null)
			{
				if (nativeType != _type)
				{
					if (_type.IsEnum)
					{
						return Enum.ToObject(_type, (int)_array.GetValue(0));
					}
					if (_type == typeof(bool))
					{
						return ((int)_array.GetValue(0) != 0);
					}
					throw new NotImplementedException();
				}
				return _array.GetValue(_arrayIndex);
			}
			// A boxed default of the native type is pinned so its bytes can be overwritten in
			// place by the native copy.
			object value = Activator.CreateInstance(nativeType);
			GCHandle valueHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
			try
			{
				NCore.Copy(valueHandle.AddrOfPinnedObject(), Ptr, NativeSize);
				// Keeps this instance alive until the copy ends, so a finalizer cannot free Ptr
				// while it is still being read.
				GC.KeepAlive(this);
			}
			finally
			{
				valueHandle.Free();
			}
			if (nativeType != _type)
			{
				if (_type.IsEnum)
				{
					// After the copy the box holds an int, so the same conversions as above apply.
					return Enum.ToObject(_type, (int)value);
				}
				if (_type == typeof(bool))
				{
					return ((int)value != 0);
				}
				throw new NotImplementedException();
			}
			return value;
		}

		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to start copying at.
		/// </param>
		/// <param name="realCount">
		/// elements count to copy.
		/// </param>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>array</c> is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>arrayIndex</c> plus <c>realCount</c> is greater than length of array to copy to.
		/// </exception>
		/// <exception cref="RankException">
		/// Thrown when <c>array</c> is not of rank 1 (not a one Dimensional Array).
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when <c>arrayIndex</c> or <c>realCount</c> is less than zero.
		/// </exception>
		/// <exception cref="ArrayTypeMismatchException">
		/// Thrown when <c>array</c> element type is not same as type of elements in this instance.
		/// </exception>
		public override void CopyTo(Array array, int arrayIndex, int realCount)
		{
			Check();

			if (array == null) throw new ArgumentNullException("array");
			if (array.Rank != 1) throw new RankException("array is multidimensional");
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			if (realCount > Length) throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			// The sum is checked so that a very large index plus count throws OverflowException
			// instead of wrapping past the length test.
			if (checked(arrayIndex + realCount) > array.Length) throw new ArgumentException("arrayIndex + realCount is greater than array.Length");

			Type nativeType = NCore.GetNativeType(_type);

			// A zero count returns before the type check, so an empty copy succeeds even into an
			// array of another element type.
			if (realCount == 0)
			{
				return;
			}

			// The target must have exactly the managed element type; int[] is rejected for an enum
			// or bool instance even though that is the stored form.
			if (array.GetType().GetElementType() != _type)
				throw new ArrayTypeMismatchException();

			if (_array != null)
			{
				if (nativeType != _type)
				{
					if (_type.IsEnum)
					{
						// The converted buffer starts at its first element, so no _arrayIndex
						// offset is applied here.
						int[] intArray = (int[])_array;
						for (int i = 0; i < realCount; i++)
						{
							array.SetValue(Enum.ToObject(_type, intArray[i]), arrayIndex + i);
						}
						return;
					}
					if (_type == typeof(bool))
					{
						int[] intArray = (int[])_array;
						for (int i = 0; i < realCount; i++)
						{
							array.SetValue((intArray[i] != 0), arrayIndex + i);
						}
						return;
					}
					throw new NotImplementedException();
				}
				// Unconverted data is read from the original slice, starting at _arrayIndex.
				Array.Copy(_array, _arrayIndex, array, arrayIndex, realCount);
				return;
			}
			if (_value != null)
			{
				// A single value only ever fills one slot; count checks above already limit
				// realCount to Length, which is 1.
				array.SetValue(ToValue(), arrayIndex);
				return;
			}
			Array nativeArray;
			int offset;
			if (nativeType == _type)
			{
				// When the types match, native bytes go straight into the caller's array at
				// arrayIndex, with no intermediate buffer.
				nativeArray = array;
				offset = arrayIndex;
			}
			else
			{
				// Converted types go through a temporary int buffer, so the native copy writes
				// whole ints before they are turned back.
				nativeArray = Array.CreateInstance(nativeType, realCount);
				offset = 0;
			}

			GCHandle nativeArrayHandle = GCHandle.Alloc(nativeArray, GCHandleType.Pinned);
			try
			{
				// For example realCount 5 and size 4 copy 20 bytes, starting 4 * offset bytes into
				// the pinned buffer.
				int size = NCore.GetNativeSize(_type);
				checked
				{
					NCore.Copy((IntPtr)((long)nativeArrayHandle.AddrOfPinnedObject() + ((long)offset * size)), Ptr, (UIntPtr)((ulong)realCount * (uint)size));
				}
				// Keeps this instance alive until the native copy has finished reading Ptr.
				GC.KeepAlive(this);
			}
			finally
			{
				nativeArrayHandle.Free();
			}

			if (nativeType != _type)
			{
				if (_type.IsEnum)
				{
					int[] intArray = (int[])nativeArray;
					for (int i = 0; i < realCount; i++)
					{
						array.SetValue(Enum.ToObject(_type, intArray[i]), arrayIndex + i);
					}
					return;
				}
				if (_type == typeof(bool))
				{
					int[] intArray = (int[])nativeArray;
					for (int i = 0; i < realCount; i++)
					{
						array.SetValue((intArray[i] != 0), arrayIndex + i);
					}
					return;
				}
				throw new NotImplementedException();
			}
		}
	}

	/// <summary>
	/// Class for working with an array of TValues from .NET.
	/// </summary>
	///
	/// <typeparam name="T">
	/// The type of elements in this instance.
	/// </typeparam>
	///
	/// <seealso cref="Neurotec.Interop.NValueArray" />
	public sealed class NValueArray<T> : NValueArray, INArray<T> where T : struct
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="count">
		/// Length of the new instance.
		/// </param>
		public NValueArray(int count) : this(new T[count]) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="array">
		/// Underlying .NET array.
		/// </param>
		///
		/// <exception cref="ArgumentException">
		/// Thrown when <c>array</c> is multidimensional or if is array of array.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown if element type is <see langword="null" />.
		/// </exception>
		public NValueArray(T[] array) : this(array, 0, array == null ? 0 : array.Length) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="array">
		/// Underlying .NET array.
		/// </param>
		/// <param name="arrayIndex">
		/// Index of underlying .NET array to start array at.
		/// </param>
		/// <param name="arrayCount">
		/// Count of elements in underlying .NET array to use.
		/// </param>
		///
		/// <exception cref="ArgumentException">
		/// Thrown when <c>array</c> is multidimensional or if is array of array.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>array</c> region from <c>arrayIndex</c> thru <c>arrayCount</c> is exceeding array length.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown if element type is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when <c>arrayIndex</c> or <c>arrayCount</c> are less than zero.
		/// </exception>
		public NValueArray(T[] array, int arrayIndex, int arrayCount)
			: base(array ?? new T[0], arrayIndex, arrayCount) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="value">
		/// NETvalue set to value in this instance.
		/// </param>
		public NValueArray(T value)
			: base((object)value) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="ptr">
		/// Pointer to underlying native array.
		/// </param>
		/// <param name="count">
		/// Length of the <c>ptr</c> array.
		/// </param>
		public NValueArray(IntPtr ptr, int count)
			: this(ptr, count, true) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="NValueArray"/> class.
		/// </summary>
		///
		/// <param name="ptr">
		/// Pointer to underlying native array.
		/// </param>
		/// <param name="count">
		/// Length of the <c>ptr</c> array.
		/// </param>
		/// <param name="ownsPtr">
		/// If pointer specified does not own array, future changes int underlying array will be visible.
		/// </param>
		public NValueArray(IntPtr ptr, int count, bool ownsPtr)
			: base(typeof(T), ptr, count, ownsPtr) { }

		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to start copying at.
		/// </param>
		/// <param name="realCount">
		/// Count of elements to copy.
		/// </param>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// Thrown when <c>array</c> is <see langword="null" />.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// Thrown when <c>arrayIndex</c> plus <c>realCount</c> is greater than length of array to copy to.
		/// </exception>
		/// <exception cref="RankException">
		/// Thrown when <c>array</c> is not of rank 1 (not a one Dimensional Array).
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when <c>arrayIndex</c> or <c>realCount</c> is less than zero.
		/// </exception>
		/// <exception cref="ArrayTypeMismatchException">
		/// Thrown when <c>array</c> element type is not same as type of elements in this instance.
		/// </exception>
		public void CopyTo(T[] array, int arrayIndex, int realCount)
		{
			base.CopyTo(array, arrayIndex, realCount);
		}

		/// <summary>
		/// Copies data from native array to new .NET array with given length.
		/// </summary>
		///
		/// <param name="realCount">
		/// Count of elements to be copied.
		/// </param>
		///
		/// <returns>
		/// New .NET array with data copied from native array.
		/// </returns>
		public new T[] ToArray(int realCount)
		{
			return (T[])base.ToArray(realCount);
		}

		/// <summary>
		/// Copies elements from this instance to the specified array.
		/// </summary>
		///
		/// <param name="array">
		/// Array to copy elements to.
		/// </param>
		/// <param name="arrayIndex">
		/// Array index to start copying at.
		/// </param>
		public void CopyTo(T[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Copies data from native array to .NET array with same length as native array.
		/// </summary>
		///
		/// <returns>
		/// .NET array containing data from native array.
		/// </returns>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		public new T[] ToArray()
		{
			return (T[])base.ToArray();
		}

		/// <summary>
		/// Converts this instance to a NETvalue.
		/// </summary>
		///
		/// <returns>
		/// NETvalue converted from this instance.
		/// </returns>
		///
		/// <exception cref="ObjectDisposedException">
		/// Thrown when this object has been disposed.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Thrown when underlying native array length is not one.
		/// </exception>
		public new T ToValue()
		{
			return (T)base.ToValue();
		}
	}
}
