/*
 * Wraps collections that live in native memory and belong to an owner NObject, calling native
 * functions through delegates on the owner's handle. Each result goes through NResult.Check, and
 * GC.KeepAlive(Owner) follows each call. The two object collections keep a managed list of wrapper
 * objects. RefreshItems rebuilds that list from the native count and handles, and local hooks trim
 * or extend it after each native add or remove. The simple and read-only collections keep no list
 * and ask the native side each time they read, so the count and items always reflect the native
 * state at that moment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// Keeps a managed List of wrappers in the same order as the native items, and this collection
	/// owns them. Each wrapper's Owner is set to the collection's owner, and the wrapper is
	/// disposed when it leaves the list.
	/// </summary>
	public abstract class NObjectCollection<T> : NCollection<T> where T : NObject
	{
		/// <summary>
		/// The native callbacks. getCount, get, fromHandle and removeAt are required. getCapacity
		/// and setCapacity must be given together or both left null. removeRange and clear are
		/// optional.
		/// </summary>
		private GetCountDelegate getCount;
		private GetDelegate get;
		private FromHandleDelegate fromHandle;
		private GetCapacityDelegate getCapacity;
		private SetCapacityDelegate setCapacity;
		private RemoveAtDelegate removeAt;
		private RemoveRangeDelegate removeRange;
		private ClearDelegate clear;
		/// <summary>
		/// Managed mirror of the native items. Count, GetInternal, CopyTo and both IndexOf
		/// overloads read it without calling native code, so it is only as current as the last
		/// RefreshItems or item hook.
		/// </summary>
		private System.Collections.Generic.List<T> items;

		#region Public Properties

		public sealed override int Count
		{
			// Counts the cached list rather than asking the native side, so native changes made
			// elsewhere show up only after RefreshItems.
			get { return items.Count; }
		}

		public int Capacity
		{
			get
			{
				// Capacity is only available when the capacity callbacks were supplied; otherwise
				// both accessors throw NotSupportedException.
				if (this.getCapacity == null) throw new NotSupportedException();
				int value;
				NResult.Check(getCapacity(Owner.Handle, out value));
				// Keeps the owner wrapper reachable until the native call has returned, so it
				// cannot be finalized and its handle released while the call still uses it.
				GC.KeepAlive(Owner);
				return value;
			}
			set
			{
				if (this.setCapacity == null) throw new NotSupportedException();
				NResult.Check(this.setCapacity.Invoke(Owner.Handle, value));
				GC.KeepAlive(Owner);
				// Copies the new native capacity onto the managed list so both sides reserve the
				// same space.
				UpdateCapacity();
			}
		}

		/// <summary>
		/// Looks up a wrapper by its native handle with a linear search and returns null instead of
		/// throwing when no item has that handle.
		/// </summary>
		public T this[IntPtr handle]
		{
			get
			{
				int index = IndexOf(handle);
				return index != -1 ? items[index] : null;
			}
		}
		#endregion

		protected NObjectCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle,
			GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
			ClearDelegate clear)
			: base(owner)
		{
			// The argument checks run before any field is set, so a rejected call leaves no partly
			// built collection behind. For example, passing getCapacity with a null setCapacity
			// throws ArgumentNullException for setCapacity.
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			if (get == null) throw new ArgumentNullException("get");
			if (fromHandle == null) throw new ArgumentNullException("fromHandle");
			if (getCapacity == null)
			{
				if (setCapacity != null) throw new ArgumentException("setCapacity is not null when getCapacity is null");
			}
			else
			{
				if (setCapacity == null) throw new ArgumentNullException("setCapacity");
			}
			if (removeAt == null) throw new ArgumentNullException("removeAt");

			this.getCount = getCount;
			this.get = get;
			this.fromHandle = fromHandle;
			this.getCapacity = getCapacity;
			this.setCapacity = setCapacity;
			this.removeAt = removeAt;
			this.removeRange = removeRange;
			this.clear = clear;
			// Fills the list from the native side straight away, so the collection reflects the
			// native items as soon as it is constructed.
			RefreshItems();
		}

		/// <summary>
		/// Does nothing when there is no capacity callback. Otherwise it reads the native Capacity
		/// and assigns it to the List, which throws ArgumentOutOfRangeException if the value is
		/// below the list's current count.
		/// </summary>
		private void UpdateCapacity()
		{
			if (getCapacity == null) return;
			items.Capacity = Capacity;
		}

		/// <summary>
		/// For each wrapper in the range it clears Owner before calling Dispose, and only then
		/// drops the range from the list. Owner is cleared first so the item is no longer tied to
		/// the collection's owner when it is disposed.
		/// </summary>
		internal void DisposeItems(int index, int count)
		{
			for (int i = 0; i < count; i++)
			{
				var item = items[index + i];
				item.Owner = null;
				item.Dispose();
			}
			items.RemoveRange(index, count);
		}

		internal void DisposeItem(int index)
		{
			DisposeItems(index, 1);
		}

		internal void DisposeItems()
		{
			DisposeItems(0, items.Count);
		}

		protected sealed override T GetInternal(int index)
		{
			return items[index];
		}

		/// <summary>
		/// Items cannot be added, inserted or replaced through the public collection API; wrappers
		/// join the list only through RefreshItems or the protected AddItem and InsertItem.
		/// </summary>
		protected sealed override int AddInternal(T value)
		{
			throw new NotSupportedException();
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			throw new NotSupportedException();
		}

		protected sealed override void SetInternal(int index, T value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Removes the native item first and trims the local list only after NResult.Check
		/// succeeds. A failed native call therefore leaves the list unchanged.
		/// </summary>
		protected sealed override void RemoveAtInternal(int index)
		{
			NResult.Check(removeAt(Owner.Handle, index));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, 1);
		}

		protected sealed override void RemoveRangeInternal(int index, int count)
		{
			// A native range removal is used when it was supplied. Without one, a whole-list range
			// becomes a clear, a single item becomes RemoveAt, and anything else falls back to a
			// loop of single removals.
			if (removeRange != null)
			{
				NResult.Check(removeRange(Owner.Handle, index, count));
				GC.KeepAlive(Owner);
				OnRemoveItemRange(index, count);
				return;
			}
			if (index == 0 && count == items.Count)
			{
				ClearInternal();
				return;
			}
			if (count == 1)
			{
				RemoveAtInternal(index);
				return;
			}
			// These bounds checks guard only the loop path. The earlier shortcuts rely on the
			// native call or on the list's own checks.
			if (index < 0) throw new ArgumentOutOfRangeException("index", "index is less than zero");
			if (count < 0) throw new ArgumentOutOfRangeException("count", "count is less than zero");
			if (index + count > items.Count) throw new ArgumentException("index plus count is greater than Count");

			IntPtr handle = Owner.Handle;
			// Removes from the highest index downwards so earlier indices do not shift. For
			// example, index 2 with count 3 removes 4, then 3, then 2.
			for (int i = count - 1; i >= 0; i--)
			{
				NResult.Check(removeAt(handle, index + i));
			}
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, count);
		}

		protected sealed override void ClearInternal()
		{
			if (clear == null) throw new NotSupportedException();
			// The count is taken before the native clear so the hook is told how many cached
			// wrappers to dispose.
			int count = items.Count;
			NResult.Check(clear(Owner.Handle));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(0, count);
		}

		/// <summary>
		/// Subclasses can override these hooks, but the base versions keep the list in step with
		/// the native side. An override that does not call base leaves the cache out of sync.
		/// </summary>
		protected virtual void OnInsertItem(int index, T item)
		{
			items.Insert(index, item);
		}

		protected virtual void OnRemoveItemRange(int index, int count)
		{
			DisposeItems(index, count);
		}

		protected virtual void OnRefreshItem(T item)
		{
		}

		/// <summary>
		/// Rebuilds the list in native order and reuses an existing wrapper when its handle
		/// matches. For example, a cached list of A with handle h1 and B with h2, against native
		/// handles h2 and h3, becomes B followed by a new wrapper for h3, and A is disposed.
		/// </summary>
		protected void RefreshItems()
		{
			var prevCount = items != null ? items.Count : 0;
			T[] prevItems = null;
			if (prevCount != 0)
			{
				prevItems = new T[prevCount];
				// Copies the old wrappers aside and empties the list, so the new order can be
				// built with Add while old wrappers stay available for matching.
				items.CopyTo(prevItems, 0);
				items.Clear();
			}
			try
			{
				var owner = Owner;
				var hOwner = owner.Handle;
				int count;
				NResult.Check(getCount(hOwner, out count));
				if (items == null)
				{
					items = new System.Collections.Generic.List<T>(count);
				}
				// The list has just been emptied, so setting its capacity to the native capacity
				// cannot fall below the list's count here.
				UpdateCapacity();
				// check if we already have it in list or create a new one
				try
				{
					for (int i = 0; i != count; i++)
					{
						bool added = false;
						IntPtr hItem;
						NResult.Check(get(hOwner, i, out hItem));
						for (int j = 0; j != prevCount; j++)
						{
							var prevItem = prevItems[j];
							if (prevItem != null && prevItem.Handle == hItem)
							{
								items.Add(prevItem);
								// Nulling the matched slot stops one wrapper from being reused
								// twice and marks it as kept, so the finally block will not
								// dispose it.
								prevItems[j] = null;
								added = true;
								OnRefreshItem(prevItem);
								break;
							}
						}
						if (!added)
						{
							var item = fromHandle(hItem);
							// A freshly created wrapper is disposed if attaching or adding it
							// fails, so it does not leak before the exception propagates.
							try
							{
								item.Owner = Owner;
								items.Add(item);
							}
							catch
							{
								item.Owner = null;
								item.Dispose();
								throw;
							}
						}
					}
					GC.KeepAlive(Owner);
				}
				catch
				{
					// On any failure, every wrapper already placed in the new list is disposed,
					// including reused ones, and the list is left empty.
					DisposeItems();
					throw;
				}
				Touch();
			}
			finally
			{
				// Runs on both success and failure and disposes the previous wrappers that matched
				// no current native handle. When the list started empty, prevCount is zero and
				// nothing runs.
				for (int i = 0; i != prevCount; i++)
				{
					var prevItem = prevItems[i];
					if (prevItem != null)
					{
						prevItem.Owner = null;
						prevItem.Dispose();
					}
				}
			}
		}

		protected T AddItem(IntPtr hItem)
		{
			return InsertItem(items.Count, hItem);
		}

		/// <summary>
		/// Wraps a native handle that the subclass has already inserted on the native side and
		/// places the wrapper at the given index. A zero handle is rejected before any wrapper is
		/// created.
		/// </summary>
		protected T InsertItem(int index, IntPtr hItem)
		{
			if (hItem == IntPtr.Zero) throw new ArgumentNullException("hItem");

			UpdateCapacity();
			var item = fromHandle(hItem);
			try
			{
				item.Owner = Owner;
				InsertItem(index, item);
			}
			catch
			{
				// If the insert hook throws, the new wrapper is detached and disposed so it does
				// not leak.
				item.Owner = null;
				item.Dispose();
				throw;
			}
			return item;
		}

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

		/// <summary>
		/// Takes the wrapper out of the list without disposing it or clearing its Owner, so the
		/// caller becomes responsible for it.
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
			items.CopyTo(array, arrayIndex);
		}

		public sealed override int IndexOf(T item)
		{
			return items.IndexOf(item);
		}

		/// <summary>
		/// Compares native handles with a linear scan and returns the first matching index, or -1
		/// when none matches.
		/// </summary>
		public int IndexOf(IntPtr handle)
		{
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[i];
				if (item.Handle == handle)
				{
					return i;
				}
			}
			return -1;
		}

		public bool Contains(IntPtr handle)
		{
			return IndexOf(handle) != -1;
		}

		#region Delegates

		/// <summary>
		/// Each delegate except FromHandleDelegate returns a native result code, which callers pass
		/// to NResult.Check.
		/// </summary>
		protected delegate int ClearDelegate(IntPtr handle);
		protected delegate int GetDelegate(IntPtr handle, int index, out IntPtr value);
		protected delegate T FromHandleDelegate(IntPtr handle);
		protected delegate int GetCapacityDelegate(IntPtr handle, out int value);
		protected delegate int GetCountDelegate(IntPtr handle, out int value);
		protected delegate int RemoveAtDelegate(IntPtr handle, int index);
		protected delegate int RemoveRangeDelegate(IntPtr handle, int index, int count);
		protected delegate int SetCapacityDelegate(IntPtr handle, int value);

		#endregion
	}

	/// <summary>
	/// Like NObjectCollection, it caches wrappers in a list, but it also supports adding and
	/// inserting existing objects. Removing items only drops them from the list and never disposes
	/// them.
	/// </summary>
	public abstract class NObjectFlatCollection<T> : NCollection<T> where T : NObject
	{
		private GetCountDelegate getCount;
		private GetDelegate get;
		private FromHandleDelegate fromHandle;
		private AddDelegate add;
		private InsertDelegate insert;
		private RemoveAtDelegate removeAt;
		private RemoveRangeDelegate removeRange;
		private ClearDelegate clear;
		private System.Collections.Generic.List<T> items;

		#region Public Properties

		public sealed override int Count
		{
			get { return items.Count; }
		}

		public T this[IntPtr handle]
		{
			get
			{
				int index = IndexOf(handle);
				return index != -1 ? items[index] : null;
			}
		}
		#endregion

		/// <summary>
		/// A removal-only variant. It stores no get or fromHandle, so the null check below always
		/// succeeds, and the list starts empty with its capacity set to the native count.
		/// </summary>
		protected NObjectFlatCollection(NObject owner, GetCountDelegate getCount, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
			ClearDelegate clear)
			: base(owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			if (removeAt == null) throw new ArgumentNullException("removeAt");

			this.getCount = getCount;
			this.removeAt = removeAt;
			this.removeRange = removeRange;
			this.clear = clear;

			// Because this constructor never sets fromHandle, RefreshItems is not reached here and
			// would throw NotSupportedException if a subclass called it later.
			if (fromHandle == null)
			{
				int count;
				NResult.Check(getCount(owner.Handle, out count));
				items = new System.Collections.Generic.List<T>(count);
				return;
			}

			RefreshItems();
		}

		/// <summary>
		/// The full variant. It requires get, fromHandle and add, and leaves insert, removeRange
		/// and clear optional, so InsertInternal and ClearInternal throw NotSupportedException when
		/// theirs are missing.
		/// </summary>
		protected NObjectFlatCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle,
			AddDelegate add, InsertDelegate insert, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange, ClearDelegate clear)
			: base(owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			if (get == null) throw new ArgumentNullException("get");
			if (fromHandle == null) throw new ArgumentNullException("fromHandle");
			if (add == null) throw new ArgumentNullException("add");
			if (removeAt == null) throw new ArgumentNullException("removeAt");

			this.getCount = getCount;
			this.get = get;
			this.fromHandle = fromHandle;
			this.add = add;
			this.insert = insert;
			this.removeAt = removeAt;
			this.removeRange = removeRange;
			this.clear = clear;
			if (fromHandle == null)
			{
				int count;
				NResult.Check(getCount(owner.Handle, out count));
				items = new System.Collections.Generic.List<T>(count);
				return;
			}

			RefreshItems();
		}

		/// <summary>
		/// Only removes the range from the list. Unlike NObjectCollection, it neither clears Owner
		/// nor calls Dispose.
		/// </summary>
		internal void DisposeItems(int index, int count)
		{
			items.RemoveRange(index, count);
		}

		internal void DisposeItem(int index)
		{
			DisposeItems(index, 1);
		}

		internal void DisposeItems()
		{
			DisposeItems(0, items.Count);
		}

		protected sealed override T GetInternal(int index)
		{
			return items[index];
		}

		/// <summary>
		/// Adds the value's handle natively, then stores a new wrapper from fromHandle with Owner
		/// rather than the passed object. It returns the index the item received, which is the old
		/// list count.
		/// </summary>
		protected sealed override int AddInternal(T value)
		{
			if (add == null) throw new NotSupportedException();
			if (value == null) throw new ArgumentNullException("value");
			var index = items.Count;
			var hItem = value.Handle;
			NResult.Check(add(Owner.Handle, hItem));
			GC.KeepAlive(Owner);
			var item = fromHandle(hItem, Owner);
			// Keeps the passed object alive until its handle has been added and wrapped, so it
			// cannot be finalized while the native side is still taking the handle.
			GC.KeepAlive(value);
			OnInsertItem(index, item);
			return index;
		}

		/// <summary>
		/// Same steps as AddInternal, but at a given index and through the optional insert
		/// callback.
		/// </summary>
		protected sealed override void InsertInternal(int index, T value)
		{
			if (insert == null) throw new NotSupportedException();
			if (value == null) throw new ArgumentNullException("value");
			var hItem = value.Handle;
			NResult.Check(insert(Owner.Handle, index, hItem));
			GC.KeepAlive(Owner);
			var item = fromHandle(hItem, Owner);
			GC.KeepAlive(value);
			OnInsertItem(index, item);
		}

		protected sealed override void SetInternal(int index, T value)
		{
			throw new NotSupportedException();
		}

		protected sealed override void RemoveAtInternal(int index)
		{
			NResult.Check(removeAt(Owner.Handle, index));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, 1);
		}

		/// <summary>
		/// Same strategy as NObjectCollection.RemoveRangeInternal: a native range call if one was
		/// supplied, otherwise clear, single removal or a reverse loop of removals.
		/// </summary>
		protected sealed override void RemoveRangeInternal(int index, int count)
		{
			if (removeRange != null)
			{
				NResult.Check(removeRange(Owner.Handle, index, count));
				GC.KeepAlive(Owner);
				OnRemoveItemRange(index, count);
				return;
			}
			if (index == 0 && count == items.Count)
			{
				ClearInternal();
				return;
			}
			if (count == 1)
			{
				RemoveAtInternal(index);
				return;
			}
			if (index < 0) throw new ArgumentOutOfRangeException("index", "index is less than zero");
			if (count < 0) throw new ArgumentOutOfRangeException("count", "count is less than zero");
			if (index + count > items.Count) throw new ArgumentException("index plus count is greater than Count");

			IntPtr handle = Owner.Handle;
			for (int i = count - 1; i >= 0; i--)
			{
				NResult.Check(removeAt(handle, index + i));
			}
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, count);
		}

		protected sealed override void ClearInternal()
		{
			if (clear == null) throw new NotSupportedException();
			int count = items.Count;
			NResult.Check(clear(Owner.Handle));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(0, count);
		}

		protected virtual void OnInsertItem(int index, T item)
		{
			items.Insert(index, item);
		}

		protected virtual void OnRemoveItemRange(int index, int count)
		{
			DisposeItems(index, count);
		}

		protected virtual void OnRefreshItem(T item)
		{
		}

		/// <summary>
		/// Rebuilds the list in native order and reuses wrappers whose handles still match. Unlike
		/// NObjectCollection, previous wrappers that are no longer present are simply dropped and
		/// not disposed.
		/// </summary>
		protected void RefreshItems()
		{
			if (fromHandle == null) throw new NotSupportedException();
			var prevCount = items == null ? 0 : items.Count;
			T[] prevItems = null;
			if (prevCount != 0)
			{
				prevItems = new T[prevCount];
				items.CopyTo(prevItems, 0);
				items.Clear();
			}
			int count;
			var owner = Owner;
			var hOwner = owner.Handle;
			NResult.Check(getCount(hOwner, out count));
			if (items == null)
			{
				items = new System.Collections.Generic.List<T>(count);
			}
			else
			{
				// The list was just cleared, so setting its capacity to the native count is always
				// allowed.
				items.Capacity = count;
			}
			try
			{
				for (int i = 0; i != count; i++)
				{
					bool added = false;
					IntPtr hItem;
					NResult.Check(get(hOwner, i, out hItem));
					for (int j = 0; j != prevCount; j++)
					{
						var prevItem = prevItems[j];
						if (prevItem != null && prevItem.Handle == hItem)
						{
							items.Add(prevItem);
							prevItems[j] = null;
							added = true;
							OnRefreshItem(prevItem);
							break;
						}
					}
					if (!added)
					{
						var item = fromHandle(hItem, owner);
						items.Add(item);
					}
				}
				GC.KeepAlive(Owner);
				Touch();
			}
			catch
			{
				// On failure the partly rebuilt list is emptied and the exception is rethrown.
				DisposeItems();
				throw;
			}
		}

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

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		public sealed override int IndexOf(T item)
		{
			return items.IndexOf(item);
		}

		public int IndexOf(IntPtr handle)
		{
			int count = items.Count;
			for (int i = 0; i < count; i++)
			{
				T item = items[i];
				if (item.Handle == handle)
				{
					return i;
				}
			}
			return -1;
		}

		public bool Contains(IntPtr handle)
		{
			return IndexOf(handle) != -1;
		}

		#region Delegates

		protected delegate int AddDelegate(IntPtr handle, IntPtr value);
		protected delegate int ClearDelegate(IntPtr handle);
		protected delegate int GetDelegate(IntPtr handle, int index, out IntPtr value);
		protected delegate T FromHandleDelegate(IntPtr handle, NObject owner);
		protected delegate int GetCountDelegate(IntPtr handle, out int value);
		protected delegate int InsertDelegate(IntPtr handle, int index, IntPtr value);
		protected delegate int RemoveAtDelegate(IntPtr handle, int index);
		protected delegate int RemoveRangeDelegate(IntPtr handle, int index, int count);

		#endregion
	}

	/// <summary>
	/// Read-only base that keeps no cache. Count calls getCount on every access, and searching by
	/// value is not supported.
	/// </summary>
	public abstract class NSimpleReadOnlyCollection<T> : NReadOnlyCollection<T>
	{
		private GetCountDelegate getCount;

		protected NSimpleReadOnlyCollection(NObject owner, GetCountDelegate getCount)
			: base(owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			this.getCount = getCount;
		}

		public sealed override int IndexOf(T item)
		{
			throw new NotSupportedException();
		}

		#region Public Properties

		public sealed override int Count
		{
			get
			{
				int count;
				NResult.Check(getCount(Owner.Handle, out count));
				GC.KeepAlive(Owner);
				return count;
			}
		}

		#endregion

		#region Delegates

		protected delegate int GetCountDelegate(IntPtr handle, out int value);

		#endregion
	}

	/// <summary>
	/// Reads value-type items straight from native memory, one by one through get or all at once
	/// into a pinned array through getAll.
	/// </summary>
	public abstract class NValueReadOnlyCollection<T> : NSimpleReadOnlyCollection<T> where T : struct
	{
		private GetDelegate get;
		private GetAllDelegate getAll;

		protected NValueReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, GetAllDelegate getAll)
			: base(owner, getCount)
		{
			if (get == null) throw new ArgumentNullException("get");
			if (getAll == null) throw new ArgumentNullException("getAll");

			this.get = get;
			this.getAll = getAll;
		}

		#region Protected Methods

		protected sealed override T GetInternal(int index)
		{
			T value;
			NResult.Check(get(Owner.Handle, index, out value));
			GC.KeepAlive(Owner);
			return value;
		}

		#endregion

		#region Public Methods

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			// getAll writes all Count items, so the array must have room for them from arrayIndex
			// onward. For example, a Count of 5 into an array of length 6 allows arrayIndex 0 or
			// 1.
			if (arrayIndex + Count > array.Length) throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			// The array is pinned so the garbage collector cannot move it while native code writes
			// into it. The handle is freed in finally even if the call fails.
			var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				// The target address is the pinned start plus arrayIndex times the marshalled
				// element size. For example, a 4-byte T with arrayIndex 3 starts 12 bytes in. The
				// arithmetic is done in long so the product cannot overflow int.
				NResult.Check(getAll(Owner.Handle, (IntPtr)((long)handle.AddrOfPinnedObject() + ((long)arrayIndex * (long)Marshal.SizeOf(typeof(T))))));
				GC.KeepAlive(Owner);
			}
			finally
			{
				handle.Free();
			}
		}

		#endregion

		#region Delegates

		protected delegate int GetAllDelegate(IntPtr handle, IntPtr arValues);
		protected delegate int GetDelegate(IntPtr handle, int index, out T value);

		#endregion
	}

	/// <summary>
	/// Reads strings one index at a time through NCore.GetNativeString, which takes the native
	/// getter, the owner and the index.
	/// </summary>
	public abstract class NStringReadOnlyCollection : NSimpleReadOnlyCollection<string>
	{
		private NCore.GetNativeStringWithHandleAndIndex get;

		protected NStringReadOnlyCollection(NObject owner, GetCountDelegate getCount, NCore.GetNativeStringWithHandleAndIndex get)
			: base(owner, getCount)
		{
			if (get == null) throw new ArgumentNullException("get");
			this.get = get;
		}

		protected sealed override string GetInternal(int index)
		{
			return NCore.GetNativeString(get, Owner, index);
		}

		public sealed override void CopyTo(string[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			// Count is read once, so a single native count call covers the bounds check and the
			// loop.
			int count = Count;
			if (arrayIndex + count > array.Length) throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = GetInternal(i);
			}
		}
	}

	/// <summary>
	/// Same pinned bulk-copy and per-index read scheme as NValueReadOnlyCollection, applied to
	/// struct items.
	/// </summary>
	public abstract class NStructReadOnlyCollection<T> : NSimpleReadOnlyCollection<T> where T : struct
	{
		private GetDelegate get;
		private GetAllDelegate getAll;

		protected NStructReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, GetAllDelegate getAll)
			: base(owner, getCount)
		{
			if (get == null) throw new ArgumentNullException("get");
			if (getAll == null) throw new ArgumentNullException("getAll");

			this.get = get;
			this.getAll = getAll;
		}

		#region Protected Methods

		protected sealed override T GetInternal(int index)
		{
			T value;
			NResult.Check(get(Owner.Handle, index, out value));
			GC.KeepAlive(Owner);
			return value;
		}

		#endregion

		#region Public Methods

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			if (arrayIndex + Count > array.Length) throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
			try
			{
				NResult.Check(getAll(Owner.Handle, (IntPtr)((long)handle.AddrOfPinnedObject() + ((long)arrayIndex * (long)Marshal.SizeOf(typeof(T))))));
				GC.KeepAlive(Owner);
			}
			finally
			{
				handle.Free();
			}
		}

		#endregion

		#region Delegates

		protected delegate int GetAllDelegate(IntPtr handle, IntPtr arValues);
		protected delegate int GetDelegate(IntPtr handle, int index, out T value);

		#endregion
	}

	/// <summary>
	/// For structs that contain strings, there is no bulk native copy. Subclasses build each struct
	/// in GetStruct, and CopyTo calls GetStruct once per index.
	/// </summary>
	public abstract class NStructWithStringsReadOnlyCollection<T> : NSimpleReadOnlyCollection<T> where T : struct
	{
		/// <summary>
		/// Returns the struct at the given index of the owner.
		/// </summary>
		/// <param name="hOwner">Handle of current owner.</param>
		/// <param name="index">Index for current struct that should be returned.</param>
		/// <returns></returns>
		protected abstract T GetStruct(IntPtr hOwner, int index);

		protected NStructWithStringsReadOnlyCollection(NObject owner, GetCountDelegate getCount)
			: base(owner, getCount)
		{
		}

		#region Protected Methods

		protected sealed override T GetInternal(int index)
		{
			T value = GetStruct(Owner.Handle, index);
			GC.KeepAlive(Owner);
			return value;
		}

		#endregion

		#region Public Methods

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			int count = Count;
			if (arrayIndex + count > array.Length) throw new ArgumentException("arrayIndex plus Count is greater than length of the array");

			// The owner handle is read once for the whole loop, and the KeepAlive after the loop
			// keeps the owner alive until the last GetStruct call has returned.
			IntPtr owner = Owner.Handle;
			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = GetStruct(owner, i);
			}
			GC.KeepAlive(Owner);
		}

		#endregion
	}

	/// <summary>
	/// Modifiable collection with no managed cache. Count and Capacity query the native side each
	/// time, and removals call the native side before notifying the overridable hooks.
	/// </summary>
	public abstract class NSimpleCollection<T> : NCollection<T>
	{
		private GetCountDelegate getCount;
		private GetCapacityDelegate getCapacity;
		private SetCapacityDelegate setCapacity;
		private RemoveAtDelegate removeAt;
		private RemoveRangeDelegate removeRange;
		private ClearDelegate clear;

		#region Public Properties

		public sealed override int Count
		{
			get
			{
				int count;
				NResult.Check(getCount(Owner.Handle, out count));
				GC.KeepAlive(Owner);
				return count;
			}
		}

		public int Capacity
		{
			get
			{
				if (this.getCapacity == null) throw new NotSupportedException();
				int value;
				NResult.Check(getCapacity(Owner.Handle, out value));
				GC.KeepAlive(Owner);
				return value;
			}
			set
			{
				if (this.setCapacity == null) throw new NotSupportedException();
				NResult.Check(this.setCapacity.Invoke(Owner.Handle, value));
				GC.KeepAlive(Owner);
			}
		}
		#endregion

		protected NSimpleCollection(NObject owner, GetCountDelegate getCount, GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
			RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange, ClearDelegate clear)
			: base(owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (getCount == null) throw new ArgumentNullException("getCount");
			// Capacity callbacks must be given together or both left null, as in
			// NObjectCollection. removeRange and clear are optional.
			if (getCapacity == null)
			{
				if (setCapacity != null) throw new ArgumentException("setCapacity is not null when getCapacity is null");
			}
			else
			{
				if (setCapacity == null) throw new ArgumentNullException("setCapacity");
			}
			if (removeAt == null) throw new ArgumentNullException("removeAt");

			this.getCount = getCount;
			this.getCapacity = getCapacity;
			this.setCapacity = setCapacity;
			this.removeAt = removeAt;
			this.removeRange = removeRange;
			this.clear = clear;
		}

		#region Protected Methods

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
				NResult.Check(removeRange(Owner.Handle, index, count));
				GC.KeepAlive(Owner);
				OnRemoveItemRange(index, count);
				return;
			}
			// Count here is a native call, so this check, and the bounds check further down, each
			// query the current native count.
			if (index == 0 && count == Count)
			{
				ClearInternal();
				return;
			}
			if (count == 1)
			{
				RemoveAtInternal(index);
				return;
			}
			if (index < 0) throw new ArgumentOutOfRangeException("index", "index is less than zero");
			if (count < 0) throw new ArgumentOutOfRangeException("count", "count is less than zero");
			if (index + count > Count) throw new ArgumentException("index plus count is greater than Count");

			IntPtr handle = Owner.Handle;
			for (int i = count - 1; i >= 0; i--)
			{
				NResult.Check(removeAt(handle, index + i));
			}
			GC.KeepAlive(Owner);
			OnRemoveItemRange(index, count);
		}

		protected sealed override void ClearInternal()
		{
			if (clear == null) throw new NotSupportedException();
			// The count is read before clearing so OnRemoveItemRange receives the number of items
			// that were removed.
			int count = Count;
			NResult.Check(clear(Owner.Handle));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(0, count);
		}

		/// <summary>
		/// Empty hooks that subclasses can override to update their own state after a native
		/// change.
		/// </summary>
		protected virtual void OnSetItem(int index)
		{
		}

		protected virtual void OnInsertItem(int index)
		{
		}

		protected virtual void OnRemoveItemRange(int index, int count)
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Items are not cached as objects, so searching by value throws NotSupportedException.
		/// </summary>
		public sealed override int IndexOf(T item)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region Delegates

		protected delegate int ClearDelegate(IntPtr handle);
		protected delegate int GetCapacityDelegate(IntPtr handle, out int value);
		protected delegate int GetCountDelegate(IntPtr handle, out int value);
		protected delegate int RemoveAtDelegate(IntPtr handle, int index);
		protected delegate int RemoveRangeDelegate(IntPtr handle, int index, int count);
		protected delegate int SetCapacityDelegate(IntPtr handle, int value);

		#endregion
	}
}
