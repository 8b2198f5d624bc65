using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
	/// <summary>
	/// Native array value: a count of elements of one native element type. Strings and objects
	/// are stored as handles, everything else by value. Not to be confused with the managed
	/// marshalling helper Neurotec.Interop.NArray.
	/// </summary>
	public sealed class NArray : NValue
	{
		[DllImport("NCore")]
		private static extern int NArrayTypeOf(out HNObject hValue);

		/// <summary>
		/// Copies count elements from arValues; for handle element types the array takes its own
		/// reference to each object and its own copy of each string.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NArrayCreate(HNObject hElementType, IntPtr arValues, UIntPtr valuesSize, int count, NAttributes attributes, out HNObject hArray);

		[DllImport("NCore")]
		private static extern int NArrayGetElementType(HNObject hArray, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NArrayGetCount(HNObject hArray, out int value);

		/// <summary>
		/// Copies all elements to arValues; handle elements are returned with a new reference that
		/// the caller owns.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NArrayCopyTo(HNObject hArray, IntPtr arValues, UIntPtr valuesSize);

		static NArray()
		{
			NTypeMap.Add(NArrayTypeOf, typeof(NArray), h => new NArray(h));
		}

		public static new NType NativeType
		{
			get { return GetObject<NType>(NArrayTypeOf, true); }
		}

		private NArray(HNObject handle)
			: base(handle)
		{
		}

		#region Static methods

		/// <summary>
		/// A null array gives null.
		/// </summary>
		public static NArray FromArray(Array array)
		{
			return FromArray(null, array, NAttributes.None, true);
		}

		/// <summary>
		/// A null element type means the array's own element type. A null array gives null.
		/// </summary>
		public static NArray FromArray(Type elementType, Array array, NAttributes attributes, bool autoAttributes)
		{
			if (array == null)
			{
				return null;
			}
			if (array.Rank != 1) throw new ArgumentException("array is multidimensional", "array");
			if (elementType == null)
			{
				elementType = array.GetType().GetElementType();
			}
			NType nativeElementType = NType.ToNativeType(elementType, attributes, true);
			// The temporary native copy is released after the call, so NArrayCreate must copy the
			// values and take its own references to handles.
			using (NativeArray values = CreateValues(elementType, array))
			{
				HNObject hArray;
				NResult.Check(NArrayCreate(nativeElementType.SafeHandle, values.Ptr, values.NativeSize, values.Length, attributes & ~NAttributes.Cache, out hArray));
				try
				{
					return new NArray(hArray);
				}
				catch
				{
					hArray.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// A null array gives null.
		/// </summary>
		public static Array ToArray(NArray array)
		{
			return array == null ? null : array.ToArray();
		}

		private static NativeArray CreateValues(Type elementType, Array array)
		{
			if (elementType == typeof(string))
			{
				return new StringArray((string[])array);
			}
			if (NTypeMap.IsNObject(elementType))
			{
				return new NObjectArray(array);
			}
			if (!elementType.IsValueType)
			{
				// Any other reference type is boxed element by element into an NValue.
				return new ObjectArray((object[])array);
			}
			return new ValueTypeArray(array);
		}

		/// <summary>
		/// Elements of an unregistered type and NValue elements come back as managed objects.
		/// </summary>
		private static NativeArray CreateValues(NType elementType, int count)
		{
			NTypeReg typeReg = NTypeMap.Get(elementType.SafeHandle, null);
			Type type = typeReg == null ? null : typeReg.Type;
			if (type == typeof(string))
			{
				return new StringArray(count);
			}
			if (type == null || NTypeMap.Is<NValue>(type))
			{
				return new ObjectArray(count);
			}
			if (NTypeMap.IsNObject(type))
			{
				return new NObjectArray(type, count);
			}
			return new ValueTypeArray(type, count);
		}

		/// <summary>
		/// Elements that are not already of elementType are converted with Convert.ChangeType.
		/// </summary>
		private static Array ConvertArray(Array array, Type elementType)
		{
			if (array.GetType().GetElementType() == elementType)
			{
				return array;
			}
			Array result = Array.CreateInstance(elementType, array.Length);
			for (int i = 0; i < array.Length; i++)
			{
				object item = array.GetValue(i);
				if (item != null && !elementType.IsInstanceOfType(item))
				{
					item = Convert.ChangeType(item, elementType, CultureInfo.InvariantCulture);
				}
				result.SetValue(item, i);
			}
			return result;
		}

		#endregion

		#region Instance methods

		public Array ToArray()
		{
			NType elementType = GetObject<NType>(NArrayGetElementType, true);
			int count;
			NResult.Check(NArrayGetCount(SafeHandle, out count));
			using (NativeArray values = CreateValues(elementType, count))
			{
				NResult.Check(NArrayCopyTo(SafeHandle, values.Ptr, values.NativeSize));
				return values.ToArray();
			}
		}

		public ushort[] ToUInt16Array()
		{
			return (ushort[])ConvertArray(ToArray(), typeof(ushort));
		}

		public uint[] ToUInt32Array()
		{
			return (uint[])ConvertArray(ToArray(), typeof(uint));
		}

		public int[] ToInt32Array()
		{
			return (int[])ConvertArray(ToArray(), typeof(int));
		}

		/// <summary>
		/// An array converts to a managed array: of its own element type when no type or a
		/// matching type is asked for, otherwise of the element type of the requested array type.
		/// </summary>
		protected override object ToTypeInternal(Type type, NAttributes attributes, string format)
		{
			Array array = ToArray();
			if (type == null || type.IsInstanceOfType(array))
			{
				return array;
			}
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				return ConvertArray(array, type.GetElementType());
			}
			return base.ToTypeInternal(type, attributes, format);
		}

		#endregion
	}
}
