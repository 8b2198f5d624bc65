/*
 * Presents a one-dimensional array of value types as a contiguous native buffer for interop, and
 * reads such buffers back into managed arrays or single values. Types whose managed layout matches
 * the native one are direct: the managed array is pinned and its address is used in place. Enums,
 * bool and, without a wide-char API, char are instead converted element by element into a
 * separately allocated native buffer. The generic subclass adds typed wrappers over the same
 * constructors and conversions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace Neurotec.Interop
{
	public class ValueTypeArray : NativeArray
	{
		/// <summary>
		/// Element type of the data. It is null only when the instance was built from a null array.
		/// </summary>
		private readonly Type _type;
		private readonly bool _isEnum;
		private readonly bool _isDirect;
		/// <summary>
		/// Managed array that is pinned for a direct instance. It is null for converted or
		/// pointer-wrapping instances and after Dispose.
		/// </summary>
		private Array _array;
		private readonly int _arrayIndex;
		private readonly int _arrayCount;
		/// <summary>
		/// Pin handle for _array, allocated only on the direct path and freed in Dispose.
		/// </summary>
		private GCHandle _handle;

		/// <summary>
		/// Fills a new array of value's runtime type with count copies, so value 5 and count 3 give
		/// {5, 5, 5}. A count below one is refused.
		/// </summary>
		private static Array CreateArray(object value, int count)
		{
			if (value == null) throw new ArgumentNullException("value");
			Type type = value.GetType();
			if (type == typeof(Type)) throw new ArgumentException("value is a Type", "value");
			if (type.IsArray) throw new ArgumentException("value is an array", "value");
			if (count < 1) throw new ArgumentOutOfRangeException("count", "count is less than one");
			Array array = Array.CreateInstance(type, count);
			for (int i = 0; i < count; i++)
			{
				array.SetValue(value, i);
			}
			return array;
		}

		private static Array CreateArray(Type type, int count)
		{
			if (type == null) throw new ArgumentNullException("type");
			if (type.IsArray) throw new ArgumentException("type is an array", "type");
			if (count < 1) throw new ArgumentOutOfRangeException("count", "count is less than one");
			return Array.CreateInstance(type, count);
		}

		/// <summary>
		/// A null array counts as element size 1, so the base class still gets a nonzero size for
		/// an empty instance.
		/// </summary>
		private static int GetElementSize(Array array)
		{
			if (array == null) return 1;
			if (array.Rank != 1) throw new RankException("array is multidimensional");
			Type type = array.GetType().GetElementType();
			if (type == null) throw new ArgumentException("array type not found");
			if (type == typeof(Type)) throw new ArgumentException("array is array of Type", "array");
			if (type.IsArray) throw new ArgumentException("array is array of arrays", "array");
			return GetElementSize(type);
		}

		private static int GetElementSize(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			return GetNativeSize(type);
		}

		/// <summary>
		/// Validates the slice before the base constructor runs. A null array only passes with a
		/// count of zero.
		/// </summary>
		private static int GetCount(Array array, int arrayIndex, int arrayCount)
		{
			// Check arguments
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "index is less than zero");
			if (arrayCount < 0) throw new ArgumentOutOfRangeException("arrayCount", "arrayCount is less than zero");
			if (arrayIndex + arrayCount > ((array == null) ? 0 : array.Length)) throw new ArgumentException("arrayIndex plus arrayCount is greater than array length");
			return arrayCount;
		}

		/// <summary>
		/// Native sizes differ from managed ones for some types: enums and bool take 4-byte ints,
		/// char takes 2 bytes with a wide-char API and 1 otherwise, and every other type uses
		/// Marshal.SizeOf.
		/// </summary>
		private static int GetNativeSize(Type type)
		{
			if (NTypeMap.IsEnum(type) || type == typeof(bool))
			{
				return 4;
			}
			if (type == typeof(char))
			{
				return NTypes.WCharApi ? 2 : 1;
			}
			return Marshal.SizeOf(type);
		}

		/// <summary>
		/// True when the managed array can be handed over as is. A null type counts as direct
		/// because there is nothing to convert.
		/// </summary>
		public static bool IsDirectForType(Type type)
		{
			return (type == null) || (!NTypeMap.IsEnum(type) && type != typeof(bool) && (NTypes.WCharApi || type != typeof(char)));
		}

		public ValueTypeArray(Type type, int count)
			: this(CreateArray(type, count))
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public ValueTypeArray(Array array)
			: this(array, 0, (array == null) ? 0 : array.Length)
		{
		}

		/// <summary>
		/// The base class receives the validated count and element size first; the body then picks
		/// the converted or direct path from the element type.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public ValueTypeArray(Array array, int arrayIndex, int arrayCount)
			: base(GetCount(array, arrayIndex, arrayCount), GetElementSize(array))
		{
			_type = (array == null) ? null : array.GetType().GetElementType();
			_isEnum = NTypeMap.IsEnum(_type);
			_isDirect = IsDirectForType(_type);
			if (!_isDirect)
			{
				// Converted types get their own native buffer sized from the native element size;
				// for example, three bools take 12 bytes.
				_ptr = NCore.Alloc(GetNativeSize(_type) * arrayCount);
				_ownsPtr = true;
				if (_isEnum)
				{
					// Enum array
					for (int i = 0; i < arrayCount; i++)
					{
						// Each enum is stored as its Int32 value in a 4-byte slot.
						Marshal.WriteInt32(_ptr, i * 4, Convert.ToInt32(array.GetValue(arrayIndex + i)));
					}
				}
				else if (array is bool[])
				{
					// Bool array
					bool[] thisArray = (bool[])array;
					for (int i = 0; i < arrayCount; i++)
					{
						Marshal.WriteInt32(_ptr, i * 4, (thisArray[arrayIndex + i]) ? 1 : 0);
					}
				}
				else if (_type == typeof(char))
				{
					// Char array
					char[] thisArray = (char[])array;
					// Each char is encoded with Encoding.Default, and only the first byte is kept,
					// giving one byte per element.
					Encoding encoding = Encoding.Default;
					byte[] byteArray = new byte[1];
					for (int i = 0; i < arrayCount; i++)
					{
						encoding.GetBytes(thisArray, arrayIndex + i, 1, byteArray, 0);
						Marshal.WriteByte(_ptr, i, byteArray[0]);
					}
				}
				else
				{
					throw new NotImplementedException();
				}
			}
			else
			{
				// Direct array
				_array = array;
				_arrayIndex = arrayIndex;
				if (_array != null)
				{
					// Pinning keeps the array from moving while native code uses the pointer,
					// until Dispose frees the handle. The pointer starts at the slice, so
					// arrayIndex 2 on an int array lands 8 bytes in.
					_handle = GCHandle.Alloc(_array, GCHandleType.Pinned);
					_ptr = checked(_handle.AddrOfPinnedObject() + (_arrayIndex * _elementSize));
				}
			}
			_arrayCount = arrayCount;
		}

		public ValueTypeArray(object value, int count)
			: this(CreateArray(value, count))
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public ValueTypeArray(Type type, IntPtr ptr, int count)
			: this(type, ptr, count, true)
		{
		}

		/// <summary>
		/// Wraps existing native memory of the given type without a managed array, so all reads go
		/// through the pointer. A null type throws in GetElementSize.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public ValueTypeArray(Type type, IntPtr ptr, int count, bool ownsPtr)
			: base(ptr, count, ownsPtr, GetElementSize(type))
		{
			_type = type;
			_isEnum = NTypeMap.IsEnum(_type);
			_isDirect = IsDirectForType(_type);
		}

		/// <summary>
		/// Unpins before the base class disposes, so the managed array is free to move or be
		/// collected.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_handle.IsAllocated)
			{
				_handle.Free();
			}
			// Reset
			_array = null;
			base.Dispose(disposing);
		}

		protected override Array ToArrayInternal(int realCount)
		{
			Check();
			// The wrapped array itself is returned, not a copy, when it is direct and realCount
			// spans exactly the whole array. A four-element int array with realCount 4 returns the
			// same instance, while realCount 3 copies into a new three-element array. A null _type
			// only happens for a null source array, which is returned as is.
			if (_type == null || IsDirect && _array != null && _arrayIndex == 0 && _arrayCount == _array.Length &&
				realCount == _arrayCount)
			{
				return _array;
			}
			// Check arguments
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			Array array = Array.CreateInstance(_type, realCount);
			// Copy data
			CopyTo(array, 0, realCount);
			return array;
		}

		protected override object ToValueInternal()
		{
			// Check if array count is not one
			if (Length != 1) throw new InvalidOperationException("NValueArray contains more than one element");
			if (_array != null)
			{
				return _array.GetValue(_arrayIndex);
			}
			if (!IsDirect)
			{
				if (_isEnum)
				{
					return Enum.ToObject(_type, Marshal.ReadInt32(_ptr));
				}
				if (_type == typeof(bool))
				{
					return Marshal.ReadInt32(_ptr) != 0;
				}
				if (_type == typeof(char))
				{
					byte[] byteArray = new byte[] { Marshal.ReadByte(_ptr) };
					char[] charArray = new char[1];
					Encoding.Default.GetChars(byteArray, 0, 1, charArray, 0);
					return charArray[0];
				}
				throw new NotImplementedException();
			}
			// A boxed default instance is pinned and NativeSize bytes are copied into it, so the
			// returned box holds the native value. GC.KeepAlive keeps this object reachable until
			// the copy from Ptr is done.
			object value = Activator.CreateInstance(_type);
			GCHandle gcHandle = GCHandle.Alloc(value, GCHandleType.Pinned);
			try
			{
				NCore.Copy(gcHandle.AddrOfPinnedObject(), Ptr, NativeSize);
				GC.KeepAlive(this);
				return value;
			}
			finally
			{
				gcHandle.Free();
			}
		}

		protected Array Array
		{
			get
			{
				return _array;
			}
		}

		protected int ArrayIndex
		{
			get
			{
				return _arrayIndex;
			}
		}

		/// <summary>
		/// After validation, data comes from the pinned array via Array.Copy, from the converted
		/// buffer by decoding each element, or from native memory by a raw byte copy.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public override void CopyTo(Array array, int arrayIndex, int realCount)
		{
			// Check arguments
			if (array == null) throw new ArgumentNullException("array");
			if (array.Rank != 1) throw new RankException("array is multidimensional");
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			if (realCount < 0) throw new ArgumentOutOfRangeException("realCount", "realCount is less than zero");
			if (realCount > Length) throw new ArgumentOutOfRangeException("realCount", "realCount is greater than Length");
			if (checked(arrayIndex + realCount) > array.Length) throw new ArgumentException("arrayIndex + realCount is greater than array.Length");
			// Copy data
			if (realCount != 0)
			{
				// The destination element type must equal the stored type exactly, so an int[]
				// cannot receive data from a uint instance.
				if (array.GetType().GetElementType() != _type) throw new ArrayTypeMismatchException();
				if (_array != null)
				{
					global::System.Array.Copy(_array, _arrayIndex, array, arrayIndex, realCount);
				}
				else
				{
					if (!IsDirect)
					{
						if (_isEnum)
						{
							// Enum array
							for (int i = 0; i < realCount; i++)
							{
								array.SetValue(Enum.ToObject(_type, Marshal.ReadInt32(_ptr, i * 4)), arrayIndex + i);
							}
							return;
						}
						if (_type == typeof(bool))
						{
							// Bool array
							bool[] thisArray = (bool[])array;
							for (int i = 0; i < realCount; i++)
							{
								thisArray[arrayIndex + i] = Marshal.ReadInt32(_ptr, i * 4) != 0;
							}
							return;
						}
						if (_type == typeof(char))
						{
							// Char array
							char[] thisArray = (char[])array;
							Encoding encoding = Encoding.Default;
							char[] charArray = new char[1];
							byte[] byteArray = new byte[1];
							for (int i = 0; i < realCount; i++)
							{
								// Each native byte is decoded back to one char with
								// Encoding.Default.
								byteArray[0] = Marshal.ReadByte(_ptr, i);
								encoding.GetChars(byteArray, 0, 1, charArray, 0);
								thisArray[arrayIndex + i] = charArray[0];
							}
							return;
						}
						throw new NotImplementedException();
					}
					// The destination is pinned for the raw copy. For example, three ints copied
					// to arrayIndex 1 move 12 bytes to byte offset 4.
					GCHandle gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
					try
					{
						int elementSize = GetNativeSize(_type);
						NCore.Copy(
							gcHandle.AddrOfPinnedObject() + checked(elementSize * arrayIndex),
							Ptr,
							checked((UIntPtr)(ulong)(realCount * elementSize)));
						GC.KeepAlive(this);
					}
					finally
					{
						gcHandle.Free();
					}
				}
			}
		}

		public bool IsDirect
		{
			get
			{
				return _isDirect;
			}
		}
	}

	/// <summary>
	/// A typed front end over ValueTypeArray for one struct type T, casting the untyped results
	/// back to T.
	/// </summary>
	public class ValueTypeArray<T> : ValueTypeArray, INativeArray<T> where T : struct
	{
		public static bool IsDirectForType
		{
			get
			{
				return ValueTypeArray.IsDirectForType(typeof(T));
			}
		}

		/// <summary>
		/// A count of 0 gives an empty array, and a negative count fails when the array is created.
		/// </summary>
		public ValueTypeArray(int count)
			: this(new T[count])
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public ValueTypeArray(T[] array)
			: this(array, 0, (array == null) ? 0 : array.Length)
		{
		}

		/// <summary>
		/// A null array becomes an empty T[], so _type stays typeof(T) instead of becoming null as
		/// in the untyped constructor.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		public ValueTypeArray(T[] array, int arrayIndex, int arrayCount)
			: base(array ?? new T[0], arrayIndex, arrayCount)
		{
		}

		public ValueTypeArray(T value, int count) : base(value, count)
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "Interop")]
		public ValueTypeArray(IntPtr ptr, int count)
			: this(ptr, count, true)
		{
		}

		[SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#", Justification = "Interop")]
		public ValueTypeArray(IntPtr ptr, int count, bool ownsPtr)
			: base(typeof(T), ptr, count, ownsPtr)
		{
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", MessageId = "1#", Justification = "Interop")]
		public void CopyTo(T[] array, int arrayIndex, int realCount)
		{
			base.CopyTo(array, arrayIndex, realCount);
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", MessageId = "0#", Justification = "Interop")]
		public new T[] ToArray(int realCount)
		{
			return (T[])base.ToArray(realCount);
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", MessageId = "1#", Justification = "Interop")]
		public void CopyTo(T[] array, int arrayIndex)
		{
			base.CopyTo(array, arrayIndex);
		}

		[SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Interop")]
		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", MessageId = "0#", Justification = "Interop")]
		public new T[] ToArray()
		{
			return (T[])base.ToArray();
		}

		[SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", MessageId = "0#", Justification = "Interop")]
		public new T ToValue()
		{
			return (T)base.ToValue();
		}
	}
}
