/*
 * Type converter for a Nullable<T> property. It delegates to a converter for T that is built from
 * the same native type, format and standard values with the Nullable flag cleared. It adds the
 * nullable cases itself: null passes through, an empty string converts to null, null converts to
 * an empty string, and null is offered as an extra standard value.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace Neurotec.ComponentModel
{
	internal sealed class NTypeNullableTypeConverter : NTypeTypeConverter
	{
		private readonly Type _baseType;
		private readonly TypeConverter _converter;

		internal NTypeNullableTypeConverter(NType nativeType, NAttributes attributes, string format, IList<KeyValuePair<string, object>> stdValues, Type type)
			: base(nativeType, attributes, format, stdValues, type)
		{
			// type must be a generic type such as Nullable<T>; its single argument T becomes the
			// base type.
			_baseType = type.GetGenericArguments()[0];
			// Clearing the Nullable flag makes FromType pick a converter for T rather than
			// building another nullable converter.
			_converter = NTypeTypeConverter.FromType(nativeType, attributes & ~NAttributes.Nullable, format, stdValues, _baseType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == _baseType)
				return true;
			return _converter.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == _baseType)
				return true;
			return _converter.CanConvertTo(context, destinationType);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return _converter.GetCreateInstanceSupported(context);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return _converter.CreateInstance(context, propertyValues);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			// Null, or a value that is already T, needs no conversion and is returned unchanged.
			if (value == null || value.GetType() == _baseType)
				return value;
			// An empty string stands for no value, so it becomes null instead of reaching the
			// inner converter.
			if (value is string && string.IsNullOrEmpty((string)value))
				return null;
			return _converter.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			// A value that is already an instance of the nullable type is returned as is when T is
			// requested.
			if (destinationType == _baseType && _type.IsInstanceOfType(value))
				return value;
			// Mirrors ConvertFrom: null is shown as an empty string, which ConvertFrom turns back
			// into null.
			if (value == null && destinationType == typeof(string))
				return string.Empty;
			return _converter.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return _converter.GetPropertiesSupported(context);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return _converter.GetProperties(context, value, attributes);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return _converter.GetStandardValuesSupported(context);
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return _converter.GetStandardValuesExclusive(context);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			StandardValuesCollection nested = _converter.GetStandardValues(context);
			// The list gets a leading null so "no value" can be picked; for example, inner values
			// {A, B} become {null, A, B}.
			if (GetStandardValuesSupported(context) && nested != null)
			{
				object[] values = new object[nested.Count + 1];
				int k = 0;
				values[k++] = null;
				foreach (var v in nested)
					values[k++] = v;
				return new StandardValuesCollection(values);
			}
			// Without inner standard values this falls back to TypeConverter, which returns null.
			return base.GetStandardValues(context);
		}

		public override bool IsValid(ITypeDescriptorContext context, object value)
		{
			// Null is always a valid value for a nullable property; anything else is checked by
			// the inner converter.
			return value == null || _converter.IsValid(context, value);
		}
	}
}
