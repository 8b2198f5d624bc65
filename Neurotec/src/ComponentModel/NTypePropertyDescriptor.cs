/*
 * Base property descriptor for properties described by a native NType. The managed property type
 * comes from the NType and its attributes, and the type converter is built lazily from the same
 * data.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace Neurotec.ComponentModel
{
	internal abstract class NTypePropertyDescriptor : PropertyDescriptor
	{
		private readonly Type _componentType;
		private readonly NType _nativeType;
		private readonly NAttributes _attributes;
		private readonly string _format;
		private readonly IList<KeyValuePair<string, object>> _stdValues;
		private readonly Type _propertyType;
		private TypeConverter _converter;

		protected NTypePropertyDescriptor(string name, Type componentType, NType nativeType, NAttributes attributes,
			string format, IList<KeyValuePair<string, object>> stdValues)
			: base(name, null)
		{
			// The component type, native type and standard values are required; format may be
			// null.
			if (componentType == null) throw new ArgumentNullException("componentType");
			if (nativeType == null) throw new ArgumentNullException("nativeType");
			if (stdValues == null) throw new ArgumentNullException("stdValues");

			_componentType = componentType;
			_nativeType = nativeType;
			_attributes = attributes;
			_format = format;
			_stdValues = stdValues;
			// The managed property type is derived once here from the native type and attributes,
			// then reused by PropertyType and Converter.
			_propertyType = nativeType.ToType(attributes, true);
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override Type ComponentType { get { return _componentType; } }

		public override Type PropertyType { get { return _propertyType; } }

		public override TypeConverter Converter
		{
			// The converter is created on first access and cached in _converter for later calls.
			get { return _converter ?? (_converter = NTypeTypeConverter.FromType(_nativeType, _attributes, _format, _stdValues, _propertyType)); }
		}
	}
}
