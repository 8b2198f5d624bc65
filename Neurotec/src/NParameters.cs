/*
 * Reads and writes typed parameters of native types and objects through the NCore
 * NTypeGetParameterEx and NTypeSetParameterEx calls. Every query builds a 32-bit id from a code
 * byte, an index byte and a 16-bit parameter id. Each query maps the managed type to a numeric
 * type id, and strings pass as HNString handles while other values go through a one-element
 * ValueTypeArray. When no type is given, the parameter's type is first fetched from native code
 * with the PCTypeId code. The metadata helpers (name, limits, standard values) are layered on
 * GetValueRaw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Neurotec.Interop;

namespace Neurotec
{
	internal static class NParameters
	{
		/// <summary>
		/// String overloads exchange a string handle; the pointer overloads pass a buffer with its
		/// byte size.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NTypeGetParameterEx(HNObject hType, HNObject hObject, UInt16 partId, UInt32 parameterId, Int32 typeId, out HNString hValue, UIntPtr valueSize);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NTypeGetParameterEx(HNObject hType, HNObject hObject, UInt16 partId, UInt32 parameterId, Int32 typeId, IntPtr pValue, UIntPtr valueSize);

		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NTypeSetParameterEx(HNObject hType, HNObject hObject, UInt16 partId, UInt32 parameterId, Int32 typeId, HNString hValue, UIntPtr valueSize);
		[System.Runtime.InteropServices.DllImport("NCore")]
		private static extern int NTypeSetParameterEx(HNObject hType, HNObject hObject, UInt16 partId, UInt32 parameterId, Int32 typeId, IntPtr pValue, UIntPtr valueSize);

		/// <summary>
		/// Numeric type ids exchanged with native code; GetType and GetTypeId map them to and from
		/// CLR types.
		/// </summary>
		private const int TypeByte = 1;
		private const int TypeSByte = 2;
		private const int TypeUShort = 3;
		private const int TypeShort = 4;
		private const int TypeUInt = 5;
		private const int TypeInt = 6;
		private const int TypeULong = 7;
		private const int TypeLong = 8;
		private const int TypeBool = 10;
		private const int TypeFloat = 30;
		private const int TypeDouble = 31;
		private const int TypeString = 100;

		/// <summary>
		/// Parameter codes for metadata queries.
		/// </summary>
		private const int PCTypeId = 1;
		private const int PCIsStatic = 2;
		private const int PCIsReadOnly = 3;
		private const int PCName = 4;
		private const int PCHasMinValue = 10;
		private const int PCMinValue = 11;
		private const int PCHasMaxValue = 12;
		private const int PCMaxValue = 13;
		private const int PCHasStdValues = 20;
		private const int PCStdValueCount = 22;
		private const int PCStdValue = 23;
		private const int PCStdValueName = 24;

		/// <summary>
		/// Packs the code into bits 24–31, the index into bits 16–23 and the id into the low 16
		/// bits. For example, code 4, index 2 and id 7 give 0x04020007.
		/// </summary>
		private static UInt32 MakeId(byte code, byte index, UInt16 id)
		{
			return (UInt32)(code << 24 | index << 16 | id);
		}

		/// <summary>
		/// An id outside the table throws NotImplementedException.
		/// </summary>
		private static Type GetType(int typeId)
		{
			switch (typeId)
			{
				case TypeByte:
					return typeof(Byte);
				case TypeSByte:
					return typeof(SByte);
				case TypeUShort:
					return typeof(UInt16);
				case TypeShort:
					return typeof(Int16);
				case TypeUInt:
					return typeof(UInt32);
				case TypeInt:
					return typeof(Int32);
				case TypeULong:
					return typeof(UInt64);
				case TypeLong:
					return typeof(Int64);
				case TypeFloat:
					return typeof(Single);
				case TypeDouble:
					return typeof(Double);
				case TypeBool:
					return typeof(Boolean);
				case TypeString:
					return typeof(string);
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Types are matched exactly, so an enum or any other type throws NotSupportedException.
		/// </summary>
		private static Int32 GetTypeId(Type type)
		{
			if (type == typeof(Byte)) return TypeByte;
			if (type == typeof(SByte)) return TypeSByte;
			if (type == typeof(UInt16)) return TypeUShort;
			if (type == typeof(Int16)) return TypeShort;
			if (type == typeof(UInt32)) return TypeUInt;
			if (type == typeof(Int32)) return TypeInt;
			if (type == typeof(UInt64)) return TypeULong;
			if (type == typeof(Int64)) return TypeLong;
			if (type == typeof(Single)) return TypeFloat;
			if (type == typeof(Double)) return TypeDouble;
			if (type == typeof(Boolean)) return TypeBool;
			if (type == typeof(string)) return TypeString;

			throw new System.NotSupportedException("Specified parameter value type is not supported");
		}

		/// <summary>
		/// A null parameterType costs an extra native query to learn the type. Strings come back as
		/// a handle that is disposed right after conversion. Other types are read into a
		/// one-element ValueTypeArray whose pointer and native size go to native code, and that
		/// array is unboxed with ToValue.
		/// </summary>
		private static object GetValueRaw(NType nativeType, NObject obj, UInt16 partId, byte parameterCode, byte parameterIndex, UInt16 parameterId, Type parameterType)
		{
			if (parameterType == null)
			{
				parameterType = GetType(nativeType, partId, parameterId);
			}

			var id = MakeId(parameterCode, parameterIndex, parameterId);
			var typeId = GetTypeId(parameterType);
			var hObject = NObject.ToHandle(obj);
			HNString hValue;
			object value;
			if (parameterType == typeof(string))
			{
				// The size passed is one pointer, because the native side returns a handle rather
				// than the text.
				NResult.Check(NTypeGetParameterEx(nativeType.SafeHandle, hObject, partId, id, typeId, out hValue, (UIntPtr)IntPtr.Size));
				using (hValue)
				{
					value = hValue.ToString();
				}
			}
			else
			{
				using (var arr = new ValueTypeArray(parameterType, 1))
				{
					NResult.Check(NTypeGetParameterEx(nativeType.SafeHandle, hObject, partId, id, typeId, arr.Ptr, arr.NativeSize));
					value = arr.ToValue();
				}
			}

			return value;
		}

		/// <summary>
		/// Null is accepted only for strings. The value's runtime type must equal parameterType
		/// exactly, so a boxed Int32 given to SetValue&lt;UInt32&gt; throws ArgumentException
		/// instead of being converted. Strings are wrapped in an NStringWrapper handle; other
		/// values are copied into a one-element array.
		/// </summary>
		private static void SetValueRaw(NType nativeType, NObject obj, UInt16 partId, byte parameterCode, byte parameterIndex, UInt16 parameterId, Type parameterType, object value)
		{
			if (parameterType == null)
			{
				// A non-null value supplies its own type; a null value makes native code report
				// the type. If that reported type is not string, the null check below then throws.
				parameterType = value == null ? GetType(nativeType, partId, parameterId) : value.GetType();
			}

			if (parameterType != typeof(string))
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
			}

			if (value != null && parameterType != value.GetType())
			{
				throw new ArgumentException("value type is invalid");
			}

			var id = MakeId(parameterCode, parameterIndex, parameterId);
			var typeId = GetTypeId(parameterType);
			var hObject = NObject.ToHandle(obj);
			if (parameterType == typeof(string))
			{
				using (var hValue = new NStringWrapper((string)value))
				{
					NResult.Check(NTypeSetParameterEx(nativeType.SafeHandle, hObject, partId, id, typeId, (HNString)hValue, (UIntPtr)IntPtr.Size));
				}
			}
			else
			{
				using (var arr = new ValueTypeArray(value, 1))
				{
					NResult.Check(NTypeSetParameterEx(nativeType.SafeHandle, hObject, partId, id, typeId, arr.Ptr, arr.NativeSize));
				}
			}
		}

		/// <summary>
		/// Reads the parameter's type id as an int, with no object, and maps it to a CLR type.
		/// </summary>
		private static Type GetType(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			return GetType((int)GetValueRaw(nativeType, null, partId, PCTypeId, 0, parameterId, typeof(int)));
		}

		/// <summary>
		/// Reads an int using code 90, with index and parameter id both 0.
		/// </summary>
		private static int GetParameterCount(NType nativeType, UInt16 partId)
		{
			return (int)GetValueRaw(nativeType, null, partId, 90, 0, 0, typeof(int));
		}

		/// <summary>
		/// The index travels in the index byte, so values above 255 are truncated by the byte cast.
		/// </summary>
		private static UInt16 GetParameterId(NType nativeType, UInt16 partId, int subParameterIndex)
		{
			return (UInt16)GetValueRaw(nativeType, null, partId, 91, (byte)subParameterIndex, 0, typeof(UInt16));
		}

		private static bool IsStatic(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			return (bool)GetValueRaw(nativeType, null, partId, PCIsStatic, 0, parameterId, typeof(bool));
		}

		private static bool IsReadOnly(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			return (bool)GetValueRaw(nativeType, null, partId, PCIsReadOnly, 0, parameterId, typeof(bool));
		}

		/// <summary>
		/// Returns null when no minimum exists; otherwise a second query fetches the parameter's
		/// type so the minimum is read with it.
		/// </summary>
		private static object GetMinValue(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			if (!((bool)GetValueRaw(nativeType, null, partId, PCHasMinValue, 0, parameterId, typeof(bool))))
			{
				return null;
			}

			return GetValueRaw(nativeType, null, partId, PCMinValue, 0, parameterId, GetType(nativeType, partId, parameterId));
		}

		/// <summary>
		/// Same pattern as GetMinValue, using the maximum codes.
		/// </summary>
		private static object GetMaxValue(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			if (!((bool)GetValueRaw(nativeType, null, partId, PCHasMaxValue, 0, parameterId, typeof(bool))))
			{
				return null;
			}

			return GetValueRaw(nativeType, null, partId, PCMaxValue, 0, parameterId, GetType(nativeType, partId, parameterId));
		}

		private static bool HasStdValues(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			return (bool)GetValueRaw(nativeType, null, partId, PCHasStdValues, 0, parameterId, typeof(bool));
		}

		/// <summary>
		/// Returns null when the parameter has no standard values. Otherwise each entry pairs the
		/// name and the value read at index i. The byte cast means indices above 255 wrap.
		/// </summary>
		private static KeyValuePair<string, object>[] GetStdValues(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			if (!HasStdValues(nativeType, partId, parameterId))
			{
				return null;
			}

			var count = (int)GetValueRaw(nativeType, null, partId, PCStdValueCount, 0, parameterId, typeof(int));
			var type = GetType(nativeType, partId, parameterId);
			var stdValues = new KeyValuePair<string, object>[count];
			for (int i = 0; i != count; ++i)
			{
				stdValues[i] = new KeyValuePair<string, object>((string)GetValueRaw(nativeType, null, partId, PCStdValueName, (byte)i, parameterId, typeof(string)), GetValueRaw(nativeType, null, partId, PCStdValue, (byte)i, parameterId, type));
			}

			return stdValues;
		}

		private static string GetName(NType nativeType, UInt16 partId, UInt16 parameterId)
		{
			return (string)GetValueRaw(nativeType, null, partId, PCName, 0, parameterId, typeof(string));
		}

		/// <summary>
		/// Code 0 and index 0 read the parameter itself. Its type is asked from native code first.
		/// </summary>
		public static object GetValue(NType nativeType, NObject obj, UInt16 partId, UInt16 parameterId)
		{
			return GetValueRaw(nativeType, obj, partId, 0, 0, parameterId, null);
		}

		/// <summary>
		/// T must be one of the types GetTypeId supports, and the boxed result is cast to T.
		/// </summary>
		public static T GetValue<T>(NType nativeType, NObject obj, UInt16 partId, UInt16 parameterId)
		{			
			return (T)GetValueRaw(nativeType, obj, partId, 0, 0, parameterId, typeof(T));
		}

		/// <summary>
		/// The type comes from the value, or from native code when the value is null.
		/// </summary>
		public static void SetValue(NType nativeType, NObject obj, UInt16 partId, UInt16 parameterId, object value)
		{
			SetValueRaw(nativeType, obj, partId, 0, 0, parameterId, null, value);
		}

		/// <summary>
		/// typeof(T) must equal the runtime type of value, which always holds for value types; for
		/// object it throws.
		/// </summary>
		public static void SetValue<T>(NType nativeType, NObject obj, UInt16 partId, UInt16 parameterId, T value)
		{			
			SetValueRaw(nativeType, obj, partId, 0, 0, parameterId, typeof(T), value);
		}
	}
}
