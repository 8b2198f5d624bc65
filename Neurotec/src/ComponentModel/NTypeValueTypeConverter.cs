/*
 * Converts native-described values to and from strings. Names come first from the standard values
 * list. Flag sets are written as comma-separated names with any leftover bits as a number, and
 * parsed back by ORing each name's value or numeric token. Formatted or parsable basic values go
 * through native parse and format calls on a one-element buffer. Everything else falls back to
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.ComponentModel
{
	internal sealed class NTypeValueTypeConverter : NTypeTypeConverter
	{
        /// <summary>
        /// Parses a string, using an optional format string, into a caller-supplied native buffer
        /// of valueSize bytes.
        /// </summary>
        [DllImport("NCore", EntryPoint = "NTypeParseValueN")]
        private static extern int NTypeParseValueN(HNObject hType, HNString hValue, HNString hFormat, IntPtr pValue, UIntPtr valueSize);

        /// <summary>
        /// Formats the value held in a native buffer of valueSize bytes into a new native string
        /// returned through hValue.
        /// </summary>
        [DllImport("NCore", EntryPoint = "NTypeValueToStringN")]
        private static extern int NTypeValueToStringN(HNObject hType, IntPtr pValue, UIntPtr valueSize, HNString hFormat, out HNString hValue);

		private readonly bool _isUnmappedEnum;
		private readonly bool _isKnownType;
		private readonly bool _isSet;

		internal NTypeValueTypeConverter(NType nativeType, NAttributes attributes, string format, IList<KeyValuePair<string, object>> stdValues, Type type)
			: base(nativeType, attributes, format, stdValues, type)
		{
			// True when the native type is an enum but the managed type is not, so names exist
			// only in the standard values.
			_isUnmappedEnum = nativeType.IsEnum && !type.IsEnum;
			// Object and Array are treated as unknown types, whose strings are passed through
			// unparsed.
			_isKnownType = type != typeof(object) && type != typeof(Array);
			// A value is a set when the Set attribute is present, or when the native type is a
			// flags enum not restricted by SingleValue.
			_isSet = (attributes & NAttributes.Set) == NAttributes.Set || (nativeType.IsFlagsEnum && !((attributes & NAttributes.SingleValue) == NAttributes.SingleValue));
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Standard values are offered when the attributes ask for them, or for an unmapped
			// enum whose names exist only in that list.
			return (_attributes & NAttributes.StdValues) == NAttributes.StdValues || _isUnmappedEnum;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Sets are never exclusive, because combinations of flags are not themselves entries
			// in the list.
			return ((_attributes & NAttributes.StdValuesExclusive) == NAttributes.StdValuesExclusive) && !_isSet;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			List<object> ret = new List<object>();
			foreach (KeyValuePair<string, object> pair in _stdValues)
			{
				ret.Add(pair.Value);
			}
			return new StandardValuesCollection(ret);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string)
			{
				string str = (string)value;
				// Each comma-separated token is looked up by name or else parsed as an unsigned
				// number, and the results are ORed; with A=1 and B=4, "A, B, 8" gives 13. A blank
				// string gives 0. The result is a ulong rather than the property type.
				if (_isSet)
				{
					ulong ret = 0;
					str = str.Trim();
					if (str.Length != 0)
					{
						foreach (string a in str.Split(','))
						{
							string e = a.Trim();
							bool found = false;
							ulong cur = 0;
							foreach (KeyValuePair<string, object> pair in _stdValues)
							{
								if (e == pair.Key)
								{
									cur = Convert.ToUInt64(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
									found = true;
									break;
								}
							}
							// A token that is neither a known name nor an unsigned integer makes
							// Convert.ToUInt64 throw FormatException.
							if (!found)
							{
								cur = Convert.ToUInt64(e, System.Globalization.CultureInfo.InvariantCulture);
							}
							ret |= cur;
						}
					}
					return ret;
				}
				// For single values, an exact name match in the standard values wins over any
				// native parsing.
				foreach (KeyValuePair<string, object> pair in _stdValues)
				{
					if (pair.Key == str)
						return pair.Value;
				}

				// Formatted value types and parsable basic types are parsed natively into a
				// one-element buffer; disposable native types use the marshalling delegates
				// registered in NTypeMap.
				if ((!string.IsNullOrEmpty(_format) && _type.IsValueType) || (_nativeType.IsBasic && _nativeType.TypeCode == NTypeCode.Other && !_nativeType.IsEnum && _nativeType.IsParsable))
				{
					NativeArray array;
					if (_nativeType.IsDisposable)
					{
						NDisposableTypeReg reg = (NDisposableTypeReg)NTypeMap.Get(_nativeType.SafeHandle, _type);
						array = new DisposableValueTypeArray(reg.Type, reg.ValueType, reg.ToStruct, reg.Dispose, 1, true);
					}
					else
					{
						array = new ValueTypeArray(_type, 1);
					}
                    using (array)
                    using (NStringWrapper nStr = new NStringWrapper(str), nFormat = new NStringWrapper(_format))
					{
						// The native parser writes into the buffer, and ToValue reads the single
						// element back as a managed value.
						NResult.Check(NTypeParseValueN(_nativeType.SafeHandle, nStr, nFormat, array.Ptr, array.NativeSize));
						return array.ToValue();
					}
				}
				else if (!_isKnownType)
				{
					// For object or Array properties the string itself is returned as the value.
					return value;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (_isSet)
				{
					List<string> ret = new List<string>();
					ulong val = Convert.ToUInt64(value, System.Globalization.CultureInfo.InvariantCulture);
					// Walks the standard values from last to first, taking each entry whose bits
					// are all present, and inserts its name at the front so the output keeps list
					// order. With A=1, B=2, D=4, the value 7 gives "A, B, D". Zero matches only a
					// zero-valued entry.
					for (int i = _stdValues.Count - 1; i >= 0; i--)
					{
						KeyValuePair<string, object> pair = _stdValues[i];
						ulong cur = Convert.ToUInt64(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
						if ((val == 0 && cur == 0) || (val != 0 && cur != 0 && (val & cur) == cur))
						{
							ret.Insert(0, pair.Key);
							val &= ~cur;
							if (val == 0)
								break;
						}
					}
					// Bits no entry covered are shown first as a decimal number; with only A=1,
					// the value 9 gives "8, A".
					if (val != 0)
					{
						ret.Insert(0, val.ToString(System.Globalization.CultureInfo.InvariantCulture));
					}
					return string.Join(", ", ret.ToArray());
				}
				// Single values are shown by the name of the first equal standard value, if there
				// is one.
				foreach (KeyValuePair<string, object> pair in _stdValues)
				{
					if (Equals(pair.Value, value))
						return pair.Key;
				}

				// Formatted value types are copied into a one-element native buffer and formatted
				// by the native library with _format.
				if (!string.IsNullOrEmpty(_format) && _type.IsValueType)
				{
					Array arr = Array.CreateInstance(_type, 1);
					arr.SetValue(value, 0);
					NativeArray array;
					if (_nativeType.IsDisposable)
					{
						NDisposableTypeReg reg = (NDisposableTypeReg)NTypeMap.Get(_nativeType.SafeHandle, _type);
						array = new DisposableValueTypeArray(reg.Type, reg.ValueType, reg.Create, reg.ToStruct, reg.Dispose, arr);
					}
					else
					{
						array = new ValueTypeArray(arr);
					}
					using (array)
					{
						HNString hStr ;
                        using (NStringWrapper nFormat = new NStringWrapper(_format))
                        {
							NResult.Check(NTypeValueToStringN(_nativeType.SafeHandle, array.Ptr, array.NativeSize, nFormat, out hStr));
                        }
						// The native string is disposed once it has been copied to a managed
						// string.
						using (hStr)
						return hStr.ToString();
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			// Validity is restricted only when standard values are exclusive; otherwise
			// TypeConverter decides.
			if ((_attributes & NAttributes.StdValuesExclusive) == NAttributes.StdValuesExclusive)
			{
				if (_isSet)
				{
					ulong val = Convert.ToUInt64(value, System.Globalization.CultureInfo.InvariantCulture);
					if (val == 0)
						return true;
					// A set is valid only if its bits can be fully covered by nonzero entries,
					// taken from last to first; with A=1 and B=2, the value 3 is valid but 4 is
					// not.
					for (int i = _stdValues.Count - 1; i >= 0; i--)
					{
						KeyValuePair<string, object> pair = _stdValues[i];
						ulong cur = Convert.ToUInt64(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
						if (cur != 0 && (val & cur) == cur)
						{
							val &= ~cur;
							if (val == 0)
								return true;
						}
					}
					return false;
				}
				// A single value is valid only if it equals one of the standard values.
				foreach (KeyValuePair<string, object> pair in _stdValues)
				{
					if (Equals(pair.Value, value))
						return true;
				}
				return false;
			}
			return base.IsValid(context, value);
		}
    }
}
