/*
 * Extends a type registration with the delegate that builds a managed object from a native handle
 * of that type.
 */
using System;

namespace Neurotec
{
	internal sealed unsafe class NObjectTypeReg : NTypeReg
	{
		private NObject.FromHandlePlain fromHandle;

		public NObjectTypeReg(NObject.GetObjectPlain typeOf, Type type, NObject.FromHandlePlain fromHandle)
			: base(typeOf, type)
		{
			this.fromHandle = fromHandle;
		}

		public NObject.FromHandlePlain FromHandle { get { return fromHandle; } }
	}
}
