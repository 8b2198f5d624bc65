/*
 * Mirrors a native collection into a cached list of wrappers; its count and get delegates take no
 * collection handle, only an index. The constructor chosen sets one of two modes. With no owner,
 * wrappers come from fromHandle and removed ones are simply dropped. With an owner, wrappers come
 * from fromHandleWithObject, and removed wrappers have _owner cleared and are disposed, except
 * through RemoveItemNoDispose. RefreshItems rebuilds the list from the native side, reusing live
 * wrappers whose handle reappears and, in owner mode, disposing the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectStaticReadOnlyCollection<T> : NReadOnlyCollection<T> where T : NObject
	{
		protected delegate T FromHandleDelegate(IntPtr handle);
		protected delegate T FromHandleWithObjectDelegate(IntPtr handle, NObject owner);
		protected delegate int GetCountDelegate(out int value);
		protected delegate int GetDelegate(int index, out IntPtr value);

		private GetCountDelegate getCount;
		private GetDelegate get;
		private FromHandleDelegate fromHandle;
		private FromHandleWithObjectDelegate fromHandleWithObject;

		private List<T> items;

		protected NObjectStaticReadOnlyCollection(GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle)
			: this(getCount, get, fromHandle, true)
		{
		}

		/// <summary>
		/// Passes null to the base; the helpers below take the ownerless path whenever plainOwner
		/// is null.
		/// </summary>
		protected NObjectStaticReadOnlyCollection(GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle, bool refreshItems)
			: base(null)
		{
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

		protected NObjectStaticReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleWithObjectDelegate fromHandleWithObject)
			: this(owner, getCount, get, fromHandleWithObject, true)
		{
		}

		/// <summary>
		/// Owner mode: fromHandle stays unset here and fromHandleWithObject is used instead.
		/// </summary>
		protected NObjectStaticReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleWithObjectDelegate fromHandleWithObject, bool refreshItems)
			: base(owner)
		{
			if (getCount == null) throw new ArgumentNullException("getCount");
			if (get == null) throw new ArgumentNullException("get");
			if (owner == null) throw new ArgumentNullException("owner");
			if (fromHandleWithObject == null) throw new ArgumentNullException("fromHandleWithObject");
			this.getCount = getCount;
			this.get = get;
			this.fromHandleWithObject = fromHandleWithObject;
			if (refreshItems)
			{
				RefreshItems();
			}
		}

		#region Private

		/// <summary>
		/// Removes wrappers from the list; with an owner they are also detached and disposed.
		/// </summary>
		private void DisposeItems(int index, int count)
		{
			// The range is copied out before removal so the removed wrappers can be detached and
			// disposed afterwards.
			List<T> removed = items.GetRange(index, count);
			items.RemoveRange(index, count);
			if (plainOwner != null)
			{
				foreach (T item in removed)
				{
					item._owner = null;
					item.Dispose();
				}
			}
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

		protected T AddItem(IntPtr hItem)
		{
			return InsertItem(items.Count, hItem);
		}

		protected T InsertItem(int index, IntPtr hItem)
		{
			// A zero handle is rejected before any wrapper is made.
			if (hItem == IntPtr.Zero) throw new ArgumentNullException("hItem");
			NObject owner = (NObject)plainOwner;
			// If inserting the new wrapper fails, an owned wrapper is detached and disposed before
			// rethrowing, so it does not outlive the failed insert.
			T item = owner == null ? fromHandle(hItem) : fromHandleWithObject(hItem, owner);
			try
			{
				// Resolves to the InsertItem overload taking T, which adds to the list and calls
				// Touch.
				this.InsertItem(index, item);
			}
			catch
			{
				if (owner != null)
				{
					item._owner = null;
					item.Dispose();
				}
				throw;
			}
			return item;
		}

		protected virtual void OnRefreshItem(T item)
		{
		}

		protected void RefreshItems()
		{
			// Old wrappers, minus disposed ones, become reuse candidates; any still unclaimed
			// after the loop are disposed in the finally block in owner mode.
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
			try
			{
				int newCount;
				NResult.Check(getCount(out newCount));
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
					IntPtr h;
					for (int i = 0; i != newCount; i++)
					{
						bool foundItem = false;
						NResult.Check(get(i, out h));
						for (int j = 0; j != count; j++)
						{
							T item = oldItems[j];
							if (item != null && item.SafeHandle.DangerousGetHandle() == h)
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
							// Same owner-dependent creation as InsertItem; an owned wrapper that
							// cannot be added is disposed before the exception propagates.
							T item = owner == null ? fromHandle(h) : fromHandleWithObject(h, owner);
							try
							{
								items.Add(item);
							}
							catch
							{
								if (owner != null)
								{
									item._owner = null;
									item.Dispose();
								}
								throw;
							}
						}
					}
					GC.KeepAlive(owner);
				}
				catch
				{
					// On failure the list is emptied, which in owner mode disposes the wrappers
					// already placed in it, then the exception is rethrown.
					DisposeItems();
					throw;
				}
				Touch();
			}
			finally
			{
				// Runs on success and failure alike: in owner mode, old wrappers not reused are
				// detached and disposed; when count is zero oldItems is null and the loop does not
				// run.
				if (owner != null)
				{
					for (int i = 0; i != count; i++)
					{
						T item = oldItems[i];
						if (item != null)
						{
							item._owner = null;
							item.Dispose();
						}
					}
				}
			}
		}

		protected void AddItem(T item)
		{
			InsertItem(items.Count, item);
		}

		protected void InsertItem(int index, T item)
		{
			if (item == null) throw new ArgumentNullException("item");
			items.Insert(index, item);
			Touch();
		}

		/// <summary>
		/// Takes an item out without disposing it, even in owner mode, and hands it to the caller.
		/// </summary>
		protected T RemoveItemNoDispose(int index)
		{
			T item = items[index];
			items.RemoveAt(index);
			Touch();
			return item;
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
