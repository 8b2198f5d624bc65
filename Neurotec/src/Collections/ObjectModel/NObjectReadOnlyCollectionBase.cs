/*
 * Declares the native hooks for read-only collections of native objects: a required get by index,
 * and bulk reads that throw NotSupportedException unless a subclass overrides them.
 */
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectReadOnlyCollectionBase<T> : NSimpleReadOnlyCollection<T>
		where T : class
	{
		protected abstract int GetNative(HNObject handle, int index, out HNObject hValue);

		protected virtual int GetAllNative(HNObject handle, System.IntPtr arhValues, int valuesLength)
		{
			throw new System.NotSupportedException();
		}

		protected virtual int GetAllOutNative(HNObject handle, out System.IntPtr arhValues, out int valueCount)
		{
			throw new System.NotSupportedException();
		}

		protected NObjectReadOnlyCollectionBase(NObject owner)
			: base(owner)
		{

		}
	}
}
