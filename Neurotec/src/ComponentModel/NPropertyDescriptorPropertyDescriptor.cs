/*
 * Adapts an NPropertyDescriptor to the System.ComponentModel PropertyDescriptor API so framework
 * tools can work with native properties. The constructor maps native attribute flags to framework
 * attributes and carries over any EditorAttribute found on a managed property of the same name.
 * Every get, set, reset and change-notification call converts the component with
 * NObject.FromObject and forwards it to the wrapped descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Neurotec.ComponentModel
{
	internal sealed class NPropertyDescriptorPropertyDescriptor : NTypePropertyDescriptor
	{
		private readonly NPropertyDescriptor _propertyDescriptor;

		internal NPropertyDescriptorPropertyDescriptor(NPropertyDescriptor propertyDescriptor)
			: base(propertyDescriptor.Name, propertyDescriptor.ComponentType.ToType(NAttributes.None, true),
				propertyDescriptor.PropertyType, propertyDescriptor.Attributes, propertyDescriptor.Format, propertyDescriptor.StdValues)
		{
			if (propertyDescriptor == null) throw new ArgumentNullException("propertyDescriptor");
			_propertyDescriptor = propertyDescriptor;
			var attributes = new List<System.Attribute>();
			// NoWrite becomes ReadOnlyAttribute.Yes and Deprecated becomes ObsoleteAttribute. The
			// DefaultValue flag adds a DefaultValueAttribute holding the native default as read at
			// construction time.
			if ((propertyDescriptor.Attributes & NAttributes.NoWrite) == NAttributes.NoWrite)
			{
				attributes.Add(ReadOnlyAttribute.Yes);
			}
			if ((propertyDescriptor.Attributes & NAttributes.Deprecated) == NAttributes.Deprecated)
			{
				attributes.Add(new ObsoleteAttribute());
			}
			if ((propertyDescriptor.Attributes & NAttributes.DefaultValue) == NAttributes.DefaultValue)
			{
				attributes.Add(new DefaultValueAttribute(propertyDescriptor.DefaultValue));
			}
			// Looks up a public property with the same name on the component's managed type. If
			// one exists, its first EditorAttribute, inherited ones included, is copied so a
			// custom editor still applies.
			var propertyInfo = propertyDescriptor.ComponentType.ToType(NAttributes.None, true).GetProperty(propertyDescriptor.Name);
			if (propertyInfo != null)
			{
				var editorAttribute = propertyInfo.GetCustomAttributes(typeof(EditorAttribute), true).FirstOrDefault() as System.Attribute;
				if (editorAttribute != null)
				{
					attributes.Add(editorAttribute);
				}
			}
			// Assigning AttributeArray replaces the attribute array with the list built above.
			this.AttributeArray = attributes.ToArray();
		}

		public override bool CanResetValue(object component)
		{
			// The component is turned into its native wrapper before forwarding; the other
			// overrides below do the same.
			return _propertyDescriptor.CanResetValue(NObject.FromObject(component));
		}

		public override object GetValue(object component)
		{
			return _propertyDescriptor.GetValue(NObject.FromObject(component));
		}

		public override void ResetValue(object component)
		{
			_propertyDescriptor.ResetValue(NObject.FromObject(component));
		}

		public override void SetValue(object component, object value)
		{
			_propertyDescriptor.SetValue(NObject.FromObject(component), value);
		}

		public override void AddValueChanged(object component, EventHandler handler)
		{
			_propertyDescriptor.AddValueChanged(NObject.FromObject(component), handler);
		}

		public override void RemoveValueChanged(object component, EventHandler handler)
		{
			_propertyDescriptor.RemoveValueChanged(NObject.FromObject(component), handler);
		}

		/// <summary>
		/// Computed from the NoWrite flag on every read, so it stays consistent with the
		/// ReadOnlyAttribute added in the constructor.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return (_propertyDescriptor.Attributes & NAttributes.NoWrite) == NAttributes.NoWrite;
			}
		}
	}
}
