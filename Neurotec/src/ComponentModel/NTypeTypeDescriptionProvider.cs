/*
 * Provides type descriptors built on NObject's description provider, wrapping each base descriptor
 * with the NType read from the object type's static NativeType property, which every described
 * type must expose.
 */
using System;
using System.ComponentModel;

namespace Neurotec.ComponentModel
{
	internal sealed class NTypeTypeDescriptionProvider : TypeDescriptionProvider
	{
		public NTypeTypeDescriptionProvider()
			: base(TypeDescriptor.GetProvider(typeof(NObject)))
		{
		}

		public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
		{
			return new NTypeDescriptorTypeDescriptor(base.GetTypeDescriptor(objectType, instance), (NType)objectType.GetProperty("NativeType").GetValue(null, null), (NObject)instance);
		}
	}
}
