/*
 * Exposes a native type, or one native instance, to System.ComponentModel by merging native
 * property and event descriptors with those the parent descriptor reports. Native descriptors are
 * fetched once and cached in arrays. The unfiltered collections are cached as well, while filtered
 * requests rebuild a collection from the cached arrays each time. When _instance is set the native
 * lists come from it; otherwise they come from _nativeType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Neurotec.ComponentModel
{
	internal sealed class NTypeDescriptorTypeDescriptor : CustomTypeDescriptor
	{
		private readonly NType _nativeType;
		/// <summary>
		/// May be null, in which case descriptors come from _nativeType.
		/// </summary>
		private readonly NObject _instance;

		private PropertyDescriptor[] _propertyDescriptors;
		private PropertyDescriptorCollection _propertyDescriptorCollection;

		private EventDescriptor[] _eventDescriptors;
		private EventDescriptorCollection _eventDescriptorCollection;

		internal NTypeDescriptorTypeDescriptor(ICustomTypeDescriptor parent, NType nativeType, NObject instance)
			: base(parent)
		{
			if (nativeType == null) throw new ArgumentNullException("nativeType");
			_nativeType = nativeType;
			_instance = instance;
		}

		/// <summary>
		/// For the Value, Array, ObjectPart, Collection, Dictionary and ArrayCollection type codes,
		/// every native property is kept and no parent property is added. For other codes, a native
		/// property is dropped only when the parent has a same-named property that is not
		/// browsable. Browsable parent properties that no native one shadows come first in the
		/// result, followed by the native ones.
		/// </summary>
		private PropertyDescriptorCollection GeneratePropertyDescriptors(Attribute[] attributes)
		{
			List<PropertyDescriptor> properties = new List<PropertyDescriptor>();
			NTypeCode typeCode = _nativeType.TypeCode;

			if (_propertyDescriptors == null)
			{
				var parent = base.GetProperties(attributes);
				foreach (var property in _instance != null ?
					NTypeDescriptor.GetProperties(_instance) : NTypeDescriptor.GetProperties(_nativeType))
				{
					if (typeCode == NTypeCode.Value || typeCode == NTypeCode.Array
						|| typeCode == NTypeCode.ObjectPart || typeCode == NTypeCode.Collection
						|| typeCode == NTypeCode.Dictionary || typeCode == NTypeCode.ArrayCollection)
					{
						properties.Add(property.AsPropertyDescriptor());
						continue;
					}
					// Dots are stripped from native names before matching parent names, so a
					// native "Foo.Bar" matches a parent "FooBar".
					var parentDescriptor = parent.Find(property.Name.Replace(".", ""), false);
					if (parentDescriptor == null || parentDescriptor.IsBrowsable)
					{
						properties.Add(property.AsPropertyDescriptor());
					}
				}
				_propertyDescriptors = properties.ToArray();
				// The list is reused to build the result, so it is emptied once the cache is
				// filled.
				properties.Clear();
			}
			if (typeCode != NTypeCode.Value && typeCode != NTypeCode.Array && typeCode != NTypeCode.ObjectPart
				&& typeCode != NTypeCode.Collection && typeCode != NTypeCode.Dictionary
				&& typeCode != NTypeCode.ArrayCollection)
			{
				foreach (PropertyDescriptor parentPropertyDescriptor in base.GetProperties(attributes))
				{
					if (Array.Find(_propertyDescriptors, pd => pd.Name.Replace(".", "") == parentPropertyDescriptor.Name) == null
						&& parentPropertyDescriptor.IsBrowsable)
					{
						properties.Add(parentPropertyDescriptor);
					}
				}
			}
			// The attribute filter is applied here only to native descriptors; parent descriptors
			// already came filtered from base.GetProperties(attributes).
			if (attributes == null)
			{
				properties.AddRange(_propertyDescriptors);
			}
			else
			{
				foreach (var property in _propertyDescriptors)
				{
					if (property.Attributes.Contains(attributes))
					{
						properties.Add(property);
					}
				}
			}
			return new PropertyDescriptorCollection(properties.ToArray(), true);
		}

		/// <summary>
		/// Native events named "Disposed" or "OwnerChanged" are never exposed. Parent events are
		/// added for every type code except Value and ObjectPart, and unlike properties they are
		/// not checked for browsability.
		/// </summary>
		private EventDescriptorCollection GenerateEventDescriptors(Attribute[] attributes)
		{
			List<EventDescriptor> events = new List<EventDescriptor>();

			if (_eventDescriptors == null)
			{
				foreach (var eventDescriptor in _instance != null ?
					NTypeDescriptor.GetEvents(_instance) : NTypeDescriptor.GetEvents(_nativeType))
				{
					if (eventDescriptor.Name != "Disposed" && eventDescriptor.Name != "OwnerChanged")
					{
						events.Add(eventDescriptor.AsEventDescriptor());
					}
				}
				_eventDescriptors = events.ToArray();
				events.Clear();
			}
			var typeCode = _nativeType.TypeCode;
			switch (typeCode)
			{
				case NTypeCode.Value:
				case NTypeCode.ObjectPart:
					break;
				default:
					foreach (EventDescriptor parentEventDescriptor in base.GetEvents(attributes))
					{
						// An event is shadowed when its name matches a native event name with dots
						// removed.
						if (Array.Find(_eventDescriptors, ed => ed.Name.Replace(".", "") == parentEventDescriptor.Name) == null)
						{
							events.Add(parentEventDescriptor);
						}
					}
					break;
			}
			if (attributes == null)
			{
				events.AddRange(_eventDescriptors);
			}
			else
			{
				foreach (var eventDescriptor in _eventDescriptors)
				{
					if (eventDescriptor.Attributes.Contains(attributes))
					{
						events.Add(eventDescriptor);
					}
				}
			}
			return new EventDescriptorCollection(events.ToArray(), true);
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			// Built once and then reused, so later calls return the same collection.
			return _propertyDescriptorCollection ?? (_propertyDescriptorCollection = GeneratePropertyDescriptors(null));
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			if (attributes == null)
			{
				return GetProperties();
			}
			else
			{
				return GeneratePropertyDescriptors(attributes);
			}
		}

		/// <summary>
		/// The default name is fetched on every call. The case-sensitive lookup runs against the
		/// unfiltered collection, so a name that the merge rules filtered out yields null.
		/// </summary>
		public override PropertyDescriptor GetDefaultProperty()
		{
			var propertyName = _instance != null ?
				NTypeDescriptor.GetDefaultPropertyName(_instance) : NTypeDescriptor.GetDefaultPropertyName(_nativeType);
			if (string.IsNullOrEmpty(propertyName))
			{
				return null;
			}
			return GetProperties().Find(propertyName, false);
		}

		public override EventDescriptorCollection GetEvents()
		{
			return _eventDescriptorCollection ?? (_eventDescriptorCollection = GenerateEventDescriptors(null));
		}

		public override EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			if (attributes == null)
			{
				return GetEvents();
			}
			else
			{
				return GenerateEventDescriptors(attributes);
			}
		}
	}
}
