/*
 * Gets each struct from the subclass's GetStruct with the owner's handle, keeping the owner alive
 * until that call returns.
 */
using System;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NStructWithStringsReadOnlyCollection<T> : NSimpleReadOnlyCollection<T> where T : struct
	{
		protected abstract T GetStruct(IntPtr hOwner, int index);

		protected NStructWithStringsReadOnlyCollection(NObject owner, GetCountDelegate getCount)
			: base(owner, getCount)
		{
		}

		protected sealed override T GetInternal(int index)
		{
			T value = GetStruct(Owner.Handle, index);
			GC.KeepAlive(Owner);
			return value;
		}
	}
}
