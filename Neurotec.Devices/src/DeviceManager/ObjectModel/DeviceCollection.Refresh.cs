using System;
using System.Collections.Generic;
using Neurotec.Interop;

namespace Neurotec.DeviceManager.ObjectModel
{
	/// <summary>
	/// The other half of DeviceCollection: fills the list from the native getters and wraps each
	/// native handle for its manager.
	/// </summary>
	public abstract partial class DeviceCollection<T>
	{
		#region Protected methods

		/// <summary>
		/// Drops the current wrappers (handing them back to no owner) and reads the native list again.
		/// </summary>
		protected void RefreshItems()
		{
			if (items != null)
			{
				foreach (T item in items)
				{
					resetOwner(item);
					item.Dispose();
				}
			}
			int count;
			NResult.Check(getCount(out count));
			items = new List<T>(count);
			for (int i = 0; i < count; i++)
			{
				IntPtr hItem;
				NResult.Check(get(i, out hItem));
				items.Add(fromHandleWithObject(new HNObject(hItem, false), plainOwner));
				OnRefreshItem(items[i]);
			}
			Touch();
		}

		protected T InsertItem(int index, HNObject hItem)
		{
			T item = fromHandleWithObject(hItem, plainOwner);
			InsertItem(index, item);
			return item;
		}

		#endregion
	}
}
