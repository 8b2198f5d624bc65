/*
 * Mirrors a native list as managed wrappers of type T, reading it through getCount and get
 * delegates that take no object handle. The constructor fixes one of two modes. With no owner,
 * wrappers come from fromHandle and the collection never disposes them. With an owner, wrappers
 * come from fromHandleWithObject, which receives that owner, and every removal path except
 * RemoveItemNoDispose clears Owner and disposes the item. RefreshItems runs from each constructor
 * and rebuilds the list in native order, reusing wrappers whose Handle still appears. Methods that
 * change the list call Touch afterwards.
 */
using System;
using System.Collections.Generic;

namespace Neurotec
{
    public abstract class NObjectStaticReadOnlyCollection<T> : NReadOnlyCollection<T> where T : NObject
    {
        protected delegate int GetCountDelegate(out int value);
        protected delegate int GetDelegate(int index, out IntPtr value);
        protected delegate T FromHandleDelegate(IntPtr handle);
        /// <summary>
        /// Used only when an owner is given, and it is called with that owner.
        /// </summary>
        protected delegate T FromHandleWithObjectDelegate(IntPtr handle, NObject owner);

        private GetCountDelegate getCount;
        private GetDelegate get;
        private FromHandleDelegate fromHandle;
        private FromHandleWithObjectDelegate fromHandleWithObject;

        private List<T> items;

        /// <summary>
        /// Ownerless mode: the base gets null, so Owner stays null and removed items leave the list
        /// without being disposed.
        /// </summary>
        protected NObjectStaticReadOnlyCollection(GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle)
            : base(null)
        {
            if (getCount == null) throw new ArgumentNullException("getCount");
            if (get == null) throw new ArgumentNullException("get");
            if (fromHandle == null) throw new ArgumentNullException("fromHandle");

            this.getCount = getCount;
            this.get = get;
            this.fromHandle = fromHandle;

            RefreshItems();
        }

        /// <summary>
        /// Owner mode: fromHandle stays null, so every wrapper is built through
        /// fromHandleWithObject.
        /// </summary>
        protected NObjectStaticReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleWithObjectDelegate fromHandleWithObject)
            : base(owner)
        {
            if (getCount == null) throw new ArgumentNullException("getCount");
            if (get == null) throw new ArgumentNullException("get");
            if (owner == null) throw new ArgumentNullException("owner");
            if (fromHandleWithObject == null) throw new ArgumentNullException("fromHandleWithObject");

            this.getCount = getCount;
            this.get = get;
            this.fromHandleWithObject = fromHandleWithObject;

            RefreshItems();
        }

        /// <summary>
        /// Items are detached and disposed only in owner mode; without an owner, the range is just
        /// removed from the list.
        /// </summary>
        internal void DisposeItems(int index, int count)
        {
            if (Owner != null)
            {
                for (int i = 0; i < count; i++)
                {
                    T item = items[index + i];
                    item.Owner = null;
                    item.Dispose();
                }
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

        protected T AddItem(IntPtr hItem) { return InsertItem(items.Count, hItem); }

        protected T InsertItem(int index, IntPtr hItem)
        {
            if (hItem == IntPtr.Zero) throw new ArgumentNullException("hItem");

            NObject owner = Owner;
            // The mode picks the factory. Owner is not assigned here; in owner mode the owner is
            // passed to the factory instead.
            T item = owner == null ? this.fromHandle(hItem) : this.fromHandleWithObject(hItem, owner);
            try
            {
                InsertItem(index, item);
            }
            catch
            {
                // After a failed insert, the new wrapper is disposed only in owner mode; in
                // ownerless mode it is dropped without disposal.
                if (owner != null)
                {
                    item.Owner = null;
                    item.Dispose();
                }
                throw;
            }
            return item;
        }

        protected virtual void OnRefreshItem(T item) { }

        /// <summary>
        /// Example without an owner: old wrappers X (h1) and Y (h2) with the single native handle
        /// h1 leave a list holding only X, which is passed to OnRefreshItem. Y is dropped but not
        /// disposed, because the finally block disposes only in owner mode.
        /// </summary>
        protected void RefreshItems()
        {
            int oldCount = items == null ? 0 : items.Count;
            T[] oldItemsArray = null;
            if (oldCount != 0)
            {
                oldItemsArray = new T[oldCount];
                items.CopyTo(oldItemsArray, 0);
                items.Clear();
            }
            // The owner is read once, so the factory choice and every disposal decision use the
            // same mode for the whole refresh.
            NObject owner = Owner;
            try
            {
                int count;
                NResult.Check(getCount(out count));

                if (items == null)
                {
                    items = new List<T>(count);
                }
                else
                {
                    items.Capacity = count;
                }

                try
                {
                    for (int i = 0; i != count; i++)
                    {
                        IntPtr handle;
                        NResult.Check(get(i, out handle));

                        bool found = false;
                        for (int j = 0; j != oldCount; j++)
                        {
                            T item = oldItemsArray[j];
                            if (item != null && item.Handle == handle)
                            {
                                items.Add(item);
                                // Clearing the slot stops the same wrapper from matching twice and
                                // keeps it out of the disposal in the finally block.
                                oldItemsArray[j] = null;
                                found = true;
                                OnRefreshItem(item);
                                break;
                            }
                        }
                        if (!found)
                        {
                            T item = owner == null ? fromHandle(handle) : fromHandleWithObject(handle, owner);
                            try
                            {
                                items.Add(item);
                            }
                            catch
                            {
                                if (owner != null)
                                {
                                    item.Owner = null;
                                    item.Dispose();
                                }
                                throw;
                            }
                        }
                    }
                    // Keeps the owner reachable for the whole enumeration; with no owner it has no
                    // effect.
                    GC.KeepAlive(Owner);
                }
                catch
                {
                    // On failure, the partly built list is emptied, and its items are disposed
                    // only in owner mode. The error is rethrown after the finally block deals with
                    // the unmatched old wrappers.
                    DisposeItems();
                    throw;
                }
                Touch();
            }
            finally
            {
                if (owner != null)
                {
                    for (int i = 0; i != oldCount; i++)
                    {
                        T item = oldItemsArray[i];
                        if (item != null)
                        {
                            item.Owner = null;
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
        /// Removes the item without disposing it in either mode; the caller takes over the returned
        /// item.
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

        public int IndexOf(IntPtr handle)
        {
            // Linear scan for the first wrapper with the given handle, returning -1 when none
            // matches; the indexer below turns -1 into null.
            for (int i = items.Count, j = 0; j < i; j++)
            {
                T item = items[j];
                if (item.Handle == handle)
                {
                    return j;
                }
            }
            return -1;
        }

        public bool Contains(IntPtr handle) { return IndexOf(handle) != -1; }

        #region Public properties

        public sealed override int Count
        {
            get { return items.Count; }
        }

        public T this[IntPtr handle]
        {
            get
            {
                int i = IndexOf(handle);
                return i == -1 ? null : items[i];
            }
        }

        #endregion
    }
}
