using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Declares the native entry points a mutable object collection must supply; each returns a
	/// native result code that callers check.
	/// </summary>
	public abstract class NObjectCollectionBase<T> : NSimpleCollection<T>
		where T : class
	{
		protected abstract int GetNative(HNObject handle, int index, out HNObject hValue);

		protected abstract int GetAllNative(HNObject handle, System.IntPtr arhValues, int valuesLength);

		protected abstract int GetAllOutNative(HNObject handle, out System.IntPtr arhValues, out int valueCount);

		protected abstract int SetNative(HNObject handle, int index, HNObject hValue);

		protected abstract int AddNative(HNObject handle, HNObject hValue);

		protected abstract int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index);

		protected abstract int InsertNative(HNObject handle, int index, HNObject hValue);

		protected abstract int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index);

		protected NObjectCollectionBase(NObject owner)
			: base(owner)
		{

		}

		/// <summary>
		/// Object collections always report a native add that returns the new index.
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
