/*
 * Chooses and supplies the base for converters of NType-described values. FromType returns an
 * array, nullable or value converter when the value needs native-aware handling, such as standard
 * values, an enum with no managed enum type, a parsable basic type or a format string. Otherwise
 * it returns the standard converter for the managed type.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Neurotec.ComponentModel
{
	internal abstract class NTypeTypeConverter : TypeConverter
	{
		protected readonly NType _nativeType;
		protected readonly NAttributes _attributes;
		protected readonly string _format;
		protected readonly IList<KeyValuePair<string, object>> _stdValues;
		protected readonly Type _type;

		public static TypeConverter FromType(NType nativeType, NAttributes attributes, string format, IList<KeyValuePair<string, object>> stdValues, Type type)
		{
			if (nativeType == null)
				throw new ArgumentNullException("nativeType");
			if (type == null)
				throw new ArgumentNullException("type");
			if (stdValues == null)
				throw new ArgumentNullException("stdValues");

			// The element type examined is the array element type for arrays, T for a Nullable<T>
			// property, and otherwise the type itself.
			Type elementType = type.IsArray ? type.GetElementType() : (attributes & NAttributes.Nullable) == NAttributes.Nullable ? type.GetGenericArguments()[0] : type;
			// A native enum whose managed type is not an enum, for example one exposed as an
			// integer, still needs its names mapped through the standard values.
			bool isUnmappedEnum = nativeType.IsEnum && elementType != null && !elementType.IsEnum;
			if (((attributes & NAttributes.StdValues) == NAttributes.StdValues) || isUnmappedEnum ||
				(nativeType.IsBasic && nativeType.TypeCode == NTypeCode.Other && !nativeType.IsEnum && nativeType.IsParsable) ||
				!string.IsNullOrEmpty(format))
			{
				// Arrays are checked before Nullable, so a type that is an array and also carries
				// the Nullable flag gets the array converter.
				if (type.IsArray)
					return new NTypeArrayTypeConverter(nativeType, attributes, format, stdValues, type);
				if ((attributes & NAttributes.Nullable) == NAttributes.Nullable)
					return new NTypeNullableTypeConverter(nativeType, attributes, format, stdValues, type);
				return new NTypeValueTypeConverter(nativeType, attributes, format, stdValues, type);
			}

			// When no native-specific handling is needed, the ordinary converter registered for
			// the managed type is used.
			return TypeDescriptor.GetConverter(type);
		}

		protected NTypeTypeConverter(NType nativeType, NAttributes attributes, string format, IList<KeyValuePair<string, object>> stdValues, Type type)
		{
			if (nativeType == null)
				throw new ArgumentNullException("nativeType");
			if (type == null)
				throw new ArgumentNullException("type");
			if (stdValues == null)
				throw new ArgumentNullException("stdValues");

			_nativeType = nativeType;
			_attributes = attributes;
			_format = format;
			_stdValues = stdValues;
			_type = type;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Conversion to string is always reported as supported, whatever the base converter
			// says.
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}
	}
}
