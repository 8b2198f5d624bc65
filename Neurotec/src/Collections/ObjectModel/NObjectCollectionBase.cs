/*
 * Declares the native hooks that typed collections over native objects implement. Get, set and
 * insert are required. Bulk reads, add, add-with-index and remove-by-value throw
 * NotSupportedException unless a subclass overrides them.
 */
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectCollectionBase<T> : NSimpleCollection<T>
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

		protected abstract int SetNative(HNObject handle, int index, HNObject hValue);

		protected virtual int AddNative(HNObject handle, HNObject hValue)
		{
			throw new System.NotSupportedException();
		}

		protected virtual int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
		{
			throw new System.NotSupportedException();
		}

		protected abstract int InsertNative(HNObject handle, int index, HNObject hValue);

		protected virtual int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
		{
			throw new System.NotSupportedException();
		}

		protected NObjectCollectionBase(NObject owner)
			: base(owner)
		{

		}

		/// <summary>
		/// Because this returns true, NSimpleCollection.AddInternal calls AddWithOutIndexNative. A
		/// subclass that overrides only AddNative must also return false here, or Add throws
		/// NotSupportedException.
		/// </summary>
		protected override bool SupportsAddWithOutIndex
		{
			get
			{
				return true;
			}
		}
	}
}
