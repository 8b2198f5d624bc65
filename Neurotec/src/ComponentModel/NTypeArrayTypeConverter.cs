/*
 * Converts native array-typed values for System.ComponentModel. An array is displayed as its type
 * name, and each element is exposed as an editable child property named "[0]", "[1]" and so on.
 * GetProperties builds one ArrayPropertyDescriptor per index of the first dimension. All of them
 * share the converter's type, native type, attributes, format and standard values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Neurotec.ComponentModel
{
	internal sealed class NTypeArrayTypeConverter : NTypeTypeConverter
	{
		/// <summary>
		/// Element descriptor bound to a fixed index. NoWrite is cleared from the attributes, so
		/// elements stay writable even when the array property itself is read-only.
		/// </summary>
		private sealed class ArrayPropertyDescriptor : NTypePropertyDescriptor
		{
			private readonly int _index;

			internal ArrayPropertyDescriptor(int index, Type arrayType, NType nativeType, NAttributes attributes, string format,
				IList<KeyValuePair<string, object>> stdValues)
				: base("[" + index.ToString() + "]", arrayType, nativeType, attributes & ~NAttributes.NoWrite, format, stdValues)
			{
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException("index", "index is less than zero");
				}

				_index = index;
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			/// <summary>
			/// The index is checked against the first dimension only. A component that is not an
			/// array, or an array that is too short, yields null instead of throwing; for example,
			/// index 3 on a three-element array returns null.
			/// </summary>
			public override object GetValue(object component)
			{
				var array = component as Array;
				if (array != null && array.GetLength(0) > _index)
				{
					return array.GetValue(_index);
				}
				return null;
			}

			public override void ResetValue(object component)
			{
			}

			/// <summary>
			/// An out-of-range index skips the write but still raises ValueChanged. A component
			/// that is not an array does neither.
			/// </summary>
			public override void SetValue(object component, object value)
			{
				var array = component as Array;
				if (array != null)
				{
					if (array.GetLength(0) > _index)
					{
						array.SetValue(value, _index);
					}
					OnValueChanged(component, EventArgs.Empty);
				}
			}

			public override bool IsReadOnly
			{
				get
				{
					return false;
				}
			}
		}

		internal NTypeArrayTypeConverter(NType nativeType, NAttributes attributes, string format,
			IList<KeyValuePair<string, object>> stdValues, Type type)
			: base(nativeType, attributes, format, stdValues, type)
		{
		}

		/// <summary>
		/// Any array converted to string becomes _type.Name; if _type were typeof(int[]), the text
		/// would be "Int32[]". Other cases go to the base converter.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is Array)
			{
				return _type.Name;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// For a value that is not an array, the descriptor array stays null, which
		/// PropertyDescriptorCollection treats as an empty collection.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptor[] propertyDescriptors = null;
			var array = value as Array;
			if (array != null)
			{
				var count = array.GetLength(0);
				propertyDescriptors = new PropertyDescriptor[count];
				for (int i = 0; i < count; i++)
				{
					propertyDescriptors[i] = new ArrayPropertyDescriptor(i, _type, _nativeType, _attributes, _format, _stdValues);
				}
			}
			return new PropertyDescriptorCollection(propertyDescriptors);
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
