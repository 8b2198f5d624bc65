/*
 * Keeps a managed list of wrapper objects that mirrors a native collection belonging to an owner
 * object, and sends edits through native delegates supplied by a subclass. Each edit first calls
 * its native delegate with the owner's handle and checks the result with NResult.Check. Only after
 * that call succeeds does it update the managed list, through OnInsertItem or OnRemoveItemRange.
 * RefreshItems rebuilds the list from the native count and per-index handles, reusing wrappers
 * whose handle still matches. Reads such as the indexer, Count, IndexOf and CopyTo use the cached
 * list alone and make no native calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectFlatCollection<T> : NCollection<T> where T : NObject
	{
		protected delegate int AddDelegate(IntPtr handle, IntPtr value);
		protected delegate int ClearDelegate(IntPtr handle);
		protected delegate T FromHandleDelegate(IntPtr handle, NObject owner);
		protected delegate int GetCountDelegate(IntPtr handle, out int value);
		protected delegate int GetDelegate(IntPtr handle, int index, out IntPtr value);
		protected delegate int InsertDelegate(IntPtr handle, int index, IntPtr value);
		protected delegate int RemoveAtDelegate(IntPtr handle, int index);
		protected delegate int RemoveRangeDelegate(IntPtr handle, int index, int count);

		private GetCountDelegate getCount;
		private GetDelegate get;
		private FromHandleDelegate fromHandle;
		private AddDelegate add;
		private InsertDelegate insert;
		private RemoveAtDelegate removeAt;
		private RemoveRangeDelegate removeRange;
		private ClearDelegate clear;

		/// <summary>
		/// Cached wrappers in native order; null until RefreshItems first runs, so a subclass that
		/// passes refreshItems false must call RefreshItems before any member that reads the list.
		/// </summary>
		private List<T> items;

		protected NObjectFlatCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle, AddDelegate add, InsertDelegate insert, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange, ClearDelegate clear)
			: this(owner, getCount, get, fromHandle, add, insert, removeAt, removeRange, clear, true)
		{
		}

		protected NObjectFlatCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle, AddDelegate add, InsertDelegate insert, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange, ClearDelegate clear, bool refreshItems)
			: base(owner)
		{
			// owner, getCount, get, fromHandle and removeAt are required; add, insert, removeRange
			// and clear may be null, in which case AddInternal, InsertInternal and ClearInternal
			// throw NotSupportedException and RemoveRangeInternal takes its fallback paths.
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			if (get == null) throw new ArgumentNullException("get");
			if (fromHandle == null) throw new ArgumentNullException("fromHandle");
			if (removeAt == null) throw new ArgumentNullException("removeAt");
			this.getCount = getCount;
			this.get = get;
			this.fromHandle = fromHandle;
			this.add = add;
			this.insert = insert;
			this.removeAt = removeAt;
			this.removeRange = removeRange;
			this.clear = clear;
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

		private void DisposeItems()
		{
			DisposeItems(0, items.Count);
		}

		#endregion

		#region Protected

		protected sealed override T GetInternal(int index)
		{
			return items[index];
		}

		protected sealed override int AddInternal(T value)
		{
			if (add == null)
			{
				throw new NotSupportedException();
			}
			if (value == null) throw new ArgumentNullException("value");
			// The code treats the native add as an append: the position recorded is the Count
			// before the call.
			int index = items.Count;
			IntPtr hValue = value.Handle;
			NResult.Check(add((Owner.Handle), hValue));
			GC.KeepAlive(Owner);
			// The stored item is whatever fromHandle returns for this handle with Owner as owner,
			// not necessarily value itself; value is kept alive until then so its handle stays
			// valid through the native call and the wrapper creation.
			T item = fromHandle(hValue, Owner);
			GC.KeepAlive(value);
			OnInsertItem(index, item);
			return index;
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			if (insert == null)
			{
				throw new NotSupportedException();
			}
			if (value == null) throw new ArgumentNullException("value");
			IntPtr hValue = value.Handle;
			NResult.Check(insert(Owner.Handle, index, hValue));
			GC.KeepAlive(Owner);
			T item = fromHandle(hValue, Owner);
			GC.KeepAlive(value);
			OnInsertItem(index, item);
		}

		protected sealed override void SetInternal(int index, T value)
		{
			// Setting by index always throws; an item can only be removed and inserted.
			throw new NotSupportedException();
		}

		protected sealed override void RemoveAtInternal(int index)
		{
			NResult.Check(removeAt(Owner.Handle, index));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, 1);
		}

		protected sealed override void RemoveRangeInternal(int index, int count)
		{
			if (removeRange != null)
			{
				// With a native range delegate the whole range is removed in one call.
				NResult.Check(removeRange(Owner.Handle, index, count));
				GC.KeepAlive(Owner);
				OnRemoveItemRange(index, count);
				return;
			}
			// Without it, a range covering the whole list becomes a clear, which throws if clear
			// is null, and a single item goes to RemoveAtInternal; both of these skip the argument
			// checks below.
			if (index == 0 && count == this.items.Count)
			{
				ClearInternal();
				return;
			}
			else if (count == 1)
			{
				RemoveAtInternal(index);
				return;
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count", "count is less than zero");
			}
			if (index + count > this.items.Count)
			{
				throw new ArgumentException("index plus count is greater than Count");
			}
			IntPtr handle = Owner.Handle;
			// Removing from the highest index down keeps the lower indices valid: index 2, count 3
			// removes 4, then 3, then 2. The managed list is updated only after all native
			// removals succeed.
			for (int i = count - 1; i >= 0; i--)
			{
				NResult.Check(removeAt(handle, index + i));
			}
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, count);
		}

		protected sealed override void ClearInternal()
		{
			if (clear == null)
			{
				throw new NotSupportedException();
			}
			// Count is read before the native clear so the same number of wrappers is then dropped
			// from the list.
			int count = items.Count;
			NResult.Check(clear(Owner.Handle));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(0, count);
		}

		/// <summary>
		/// Subclass hook; the base version is the only place these insert paths update the list, so
		/// an override that skips base leaves the list out of step with the native side.
		/// </summary>
		protected virtual void OnInsertItem(int index, T item)
		{
			items.Insert(index, item);
		}

		protected virtual void OnRemoveItemRange(int index, int count)
		{
			this.DisposeItems(index, count);
		}

		/// <summary>
		/// Called for each existing wrapper that RefreshItems keeps; new wrappers from fromHandle
		/// do not pass through it.
		/// </summary>
		protected virtual void OnRefreshItem(T item)
		{
		}

		protected void RefreshItems()
		{
			if (fromHandle == null) throw new NotSupportedException();
			// Current wrappers become reuse candidates; disposed ones are nulled so they are never
			// reused, even if their handle value reappears.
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
			NObject owner = this.Owner;
			IntPtr handle = owner.Handle;
			int t;
			NResult.Check(getCount(handle, out t));
			if (items == null)
			{
				items = new List<T>(t);
			}
			else
			{
				// The list was cleared above, so setting Capacity to the native count never falls
				// below Count.
				items.Capacity = t;
			}
			try
			{
				IntPtr hItem;
				// Each native handle is matched to an old wrapper with the same handle, which is
				// reused and marked taken; otherwise a new wrapper is made. Example: old [A(h1),
				// B(h2)] and native [h2, h3] give [B, new(h3)], and A is left out.
				for (int i = 0; i != t; i++)
				{
					bool foundItem = false;
					NResult.Check(get(handle, i, out hItem));
					for (int j = 0; j != count; j++)
					{
						T item = oldItems[j];
						if (item != null && item.Handle == hItem)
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
						T item = fromHandle(hItem, owner);
						items.Add(item);
					}
				}
				GC.KeepAlive(Owner);
				Touch();
			}
			catch
			{
				// On any failure the list is emptied rather than left half built, and the
				// exception is rethrown.
				DisposeItems();
				throw;
			}
		}

		/// <summary>
		/// AddItem through ClearItems change only the managed list, not the native collection, and
		/// call Touch after the change.
		/// </summary>
		protected void AddItem(T item)
		{
			InsertItem(items.Count, item);
		}

		protected void InsertItem(int index, T item)
		{
			if (item == null) throw new ArgumentNullException("item");
			OnInsertItem(index, item);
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
			// Matching is by reference, not by handle, so a different wrapper for the same handle
			// is not found here.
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
		/// Linear scan by native handle; a zero handle always gives -1.
		/// </summary>
		public int IndexOf(IntPtr handle)
		{
			if (handle == IntPtr.Zero) return -1;
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[i];
				if (item.Handle == handle) return i;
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

		/// <summary>
		/// Returns null rather than throwing when no item has the handle.
		/// </summary>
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
