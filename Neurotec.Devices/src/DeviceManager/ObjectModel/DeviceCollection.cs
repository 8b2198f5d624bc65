/*
 * Read-only collection of device wrappers backed by a cached List<T>. A derived class supplies
 * native count and lookup delegates, a factory that wraps a handle with its owner, and a callback
 * that detaches an item from its owner. The constructor checks that none are null and then calls
 * RefreshItems. The protected add, insert and remove helpers edit the cached list and call Touch
 * after each change; the public lookups search only that cache, matching items by reference or by
 * raw native handle value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;

namespace Neurotec.DeviceManager.ObjectModel
{
	public abstract partial class DeviceCollection<T> : NReadOnlyCollection<T> where T : NObject
	{
		#region Private delegates

		protected delegate int GetCountDelegate(out int value);
		protected delegate int GetDelegate(int index, out IntPtr value);
		protected delegate T FromHandleWithObjectDelegate(HNObject handle, object owner);
		protected delegate void ResetOwner(T item);

		#endregion

		#region Private fields

		private GetCountDelegate getCount;
		private GetDelegate get;
		private FromHandleWithObjectDelegate fromHandleWithObject;
		private ResetOwner resetOwner;

		private List<T> items;

		#endregion

		#region Public constructor

		protected DeviceCollection(object owner, GetCountDelegate getCount, GetDelegate get, FromHandleWithObjectDelegate fromHandleWithObject, ResetOwner resetOwner)
			: base(owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			if (getCount == null)
			{
				throw new ArgumentNullException("getCount");
			}
			if (get == null)
			{
				throw new ArgumentNullException("get");
			}
			if (fromHandleWithObject == null)
			{
				throw new ArgumentNullException("fromHandleWithObject");
			}
			if (resetOwner == null)
			{
				throw new ArgumentNullException("resetOwner");
			}

			this.getCount = getCount;
			this.get = get;
			this.fromHandleWithObject = fromHandleWithObject;
			this.resetOwner = resetOwner;
			RefreshItems();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Only removes the range from the cached list; List.RemoveRange throws if index and count
		/// fall outside it.
		/// </summary>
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

		#region Protected methods

		protected sealed override T GetInternal(int index)
		{
			return items[index];
		}

		protected T AddItem(Interop.HNObject hItem)
		{
			return InsertItem(items.Count, hItem);
		}

		protected virtual void OnRefreshItem(T item)
		{
		}

		protected void AddItem(T item)
		{
			InsertItem(items.Count, item);
		}

		/// <summary>
		/// Null items are rejected; an index above Count makes List.Insert throw.
		/// </summary>
		protected void InsertItem(int index, T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			items.Insert(index, item);
			Touch();
		}

		/// <summary>
		/// Hands the removed item back to the caller, which takes over its use.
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

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			this.items.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Matches by reference identity, not Equals, so only the exact cached wrapper is found;
		/// null gives -1.
		/// </summary>
		public sealed override int IndexOf(T item)
		{
			if (item == null)
			{
				return -1;
			}

			int n = items.Count;
			for (int i = 0; i < n; i++)
			{
				if (object.ReferenceEquals(items[i], item))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Wraps the raw pointer in a temporary HNObject created with false and searches by handle
		/// value.
		/// </summary>
		[Obsolete("Use IndexOf(HNObject instead.)")]
		public int IndexOf(IntPtr hItem)
		{
			return IndexOf(new Interop.HNObject(hItem, false));
		}

		[Obsolete("Use Contains(HNObject instead.)")]
		public bool Contains(IntPtr hItem)
		{
			return IndexOf(hItem) != -1;
		}

		/// <summary>
		/// A null handle throws and an invalid one gives -1; otherwise items are matched by raw
		/// pointer value, so two different wrappers around the same native pointer count as equal.
		/// </summary>
		public int IndexOf(Neurotec.Interop.HNObject handle)
		{
			if (handle == null)
			{
				throw new ArgumentNullException("handle");
			}
			if (handle.IsInvalid)
			{
				return -1;
			}

			IntPtr value = handle.DangerousGetHandle();
			int n = this.items.Count;
			for (int i = 0; i < n; i++)
			{
				T item = this.items[i];
				if (item.SafeHandle.DangerousGetHandle() == value)
				{
					return i;
				}
			}
			return -1;
		}

		public bool Contains(Interop.HNObject handle)
		{
			return IndexOf(handle) != -1;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Count comes from the cached list and does not query the native side.
		/// </summary>
		public sealed override int Count
		{
			get { return this.items.Count; }
		}

		[Obsolete("Use Item[HNObject] instead.")]
		public T this[IntPtr hItem]
		{
			get { return this[new HNObject(hItem, false)]; }
		}

		/// <summary>
		/// Gives null rather than throwing when no cached item has this handle.
		/// </summary>
		public T this[Neurotec.Interop.HNObject handle]
		{
			get
			{
				int index = IndexOf(handle);
				if (index != -1)
				{
					return items[index];
				}
				return null;
			}
		}

		#endregion
	}
}
