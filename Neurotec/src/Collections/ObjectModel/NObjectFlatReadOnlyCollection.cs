/*
 * Keeps a read-only managed list of wrappers that mirrors the owner's native collection, filled by
 * RefreshItems through native count and get delegates. RefreshItems reads the owner's handle
 * through plainOwner and SafeHandle.DangerousGetHandle. It reuses wrappers whose handle still
 * appears and builds new ones with fromHandle for the rest. Subclasses change the list only
 * through the protected AddItem, InsertItem, RemoveItem, RemoveItemRange and ClearItems, which
 * make no native calls. Lookups and Count read the cached list alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectFlatReadOnlyCollection<T> : NReadOnlyCollection<T> where T : NObject
	{
		protected delegate T FromHandleDelegate(IntPtr handle, NObject owner);
		protected delegate int GetCountDelegate(IntPtr handle, out int value);
		protected delegate int GetDelegate(IntPtr handle, int index, out IntPtr value);

		private GetCountDelegate getCount;
		private GetDelegate get;
		private FromHandleDelegate fromHandle;

		/// <summary>
		/// Null until RefreshItems first runs; with refreshItems false the subclass must call it
		/// before the collection is read.
		/// </summary>
		private List<T> items;

		protected NObjectFlatReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle)
			: this(owner, getCount, get, fromHandle, true)
		{
		}


		protected NObjectFlatReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle, bool refreshItems)
			: base(owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			if (get == null) throw new ArgumentNullException("get");
			if (fromHandle == null) throw new ArgumentNullException("fromHandle");
			this.getCount = getCount;
			this.get = get;
			this.fromHandle = fromHandle;
			if (refreshItems)
			{
				RefreshItems();
			}
		}

		#region Private

		private void DisposeItems(int index, int count)
		{
			items.RemoveRange(index, count);
		}

		private void DisposeItem(int index)
		{
			DisposeItems(index, 1);
		}

		/// <summary>
		/// Internal, so other code in the assembly can empty the list; it only removes entries from
		/// the list.
		/// </summary>
		internal void DisposeItems()
		{
			DisposeItems(0, items.Count);
		}

		#endregion

		#region Protected

		protected sealed override T GetInternal(int index)
		{
			return items[index];
		}

		protected virtual void OnRefreshItem(T item)
		{
		}

		protected void RefreshItems()
		{
			if (fromHandle == null) throw new NotSupportedException();
			// Existing wrappers become reuse candidates, minus any already disposed.
			int count = items == null ? 0 : items.Count;
			T[] oldItems = null;
			if (count > 0)
			{
				oldItems = new T[count];
				items.CopyTo(oldItems, 0);
				items.Clear();
				for (int i = 0; i < count; i++)
				{
					if (oldItems[i].IsDisposed)
					{
						oldItems[i] = null;
					}
				}
			}
			NObject owner = (NObject)plainOwner;
			// The owner's raw handle is read once and passed to every native call of this refresh.
			IntPtr handle = owner.SafeHandle.DangerousGetHandle();
			int newCount;
			NResult.Check(getCount(handle, out newCount));
			if (items == null)
			{
				items = new List<T>(newCount);
		}
			else
			{
				items.Capacity = newCount;
			}
			try
			{
				IntPtr hItem;
				for (int i = 0; i != newCount; i++)
				{
					bool foundItem = false;
					NResult.Check(get(handle, i, out hItem));
					// Handles arrive in native order; a live old wrapper with an equal handle is
					// reused and passed to OnRefreshItem, otherwise fromHandle makes a new one
					// with the owner. Old wrappers that match nothing drop out of the list.
					for (int j = 0; j != count; j++)
					{
						T item = oldItems[j];
						if (item != null && item.SafeHandle.DangerousGetHandle() == hItem)
						{
							items.Add(item);
							oldItems[j] = null;
							foundItem = true;
							OnRefreshItem(item);
							break;
						}
					}
					if (!foundItem)
					{
						items.Add(fromHandle(hItem, owner));
					}
				}
				GC.KeepAlive(owner);
				Touch();
			}
			catch
			{
				// A failure leaves the list empty and rethrows.
				DisposeItems();
				throw;
			}
		}

		protected void AddItem(T item)
		{
			InsertItem(items.Count, item);
		}

		/// <summary>
		/// Checks only for null; List.Insert throws for an index outside 0..Count.
		/// </summary>
		protected void InsertItem(int index, T item)
		{
			if (item == null) throw new ArgumentNullException("item");
			items.Insert(index, item);
			Touch();
		}

		protected void RemoveItem(int index)
		{
			DisposeItem(index);
			Touch();
		}

		protected void RemoveItemRange(int index, int count)
		{
			DisposeItems(index, count);
			Touch();
		}

		protected void ClearItems()
		{
			DisposeItems();
			Touch();
		}

		#endregion

		#region IList

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		public sealed override int IndexOf(T item)
		{
			if (item == null) return -1;
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				if (Object.ReferenceEquals(items[i], item)) return i;
			}
			return -1;
		}

		#endregion

		/// <summary>
		/// Linear scan by raw handle; zero gives -1, and the indexer below turns -1 into null.
		/// </summary>
		public int IndexOf(IntPtr handle)
		{
			if (handle == IntPtr.Zero) return -1;
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[i];
				if (item.SafeHandle.DangerousGetHandle() == handle) return i;
			}
			return -1;
		}

		public bool Contains(IntPtr handle)
		{
			return IndexOf(handle) != -1;
		}

		#region Public properties

		public sealed override int Count
		{
			get
			{
				return items.Count;
			}
		}

		public T this[IntPtr handle]
		{
			get
			{
				int index = IndexOf(handle);
				if (index != -1) return items[index];
				return null;
			}
		}

		#endregion
	}
}
