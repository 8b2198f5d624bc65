/*
 * Mirrors the native child objects of an owner NObject as a private list of managed wrappers of
 * type T. Three delegates reach the native side: getCount and get query the owner's handle for the
 * child count and each child handle, and fromHandle builds a wrapper for a handle. RefreshItems
 * runs from the constructor and rebuilds the list in native order, reusing wrappers whose Handle
 * still appears and disposing the rest. The collection owns its items: each one gets Owner set to
 * the collection's owner, and every removal path except RemoveItemNoDispose clears Owner and
 * disposes the item. Methods that change the list call Touch afterwards.
 */
using System;
using System.Collections.Generic;

namespace Neurotec
{
    public abstract class NObjectReadOnlyCollection<T> : NReadOnlyCollection<T> where T : NObject
    {
        protected delegate int GetCountDelegate(IntPtr handle, out int value);
        protected delegate int GetDelegate(IntPtr handle, int index, out IntPtr value);
        protected delegate T FromHandleDelegate(IntPtr handle);

        private GetCountDelegate getCount;
        private GetDelegate get;
        private FromHandleDelegate fromHandle;

        private List<T> items;

        /// <summary>
        /// All four arguments are required, and the list is filled from the native side before the
        /// constructor returns.
        /// </summary>
        protected NObjectReadOnlyCollection(NObject owner, GetCountDelegate getCount, GetDelegate get, FromHandleDelegate fromHandle)
            : base(owner)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            if (getCount == null) throw new ArgumentNullException("getCount");
            if (get == null) throw new ArgumentNullException("get");
            if (fromHandle == null) throw new ArgumentNullException("fromHandle");

            this.getCount = getCount;
            this.get = get;
            this.fromHandle = fromHandle;

            RefreshItems();
        }

        /// <summary>
        /// Each item in the range is detached from its owner before disposal, then the whole range
        /// leaves the list; calling Touch is left to the callers.
        /// </summary>
        internal void DisposeItems(int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                T item = items[index + i];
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

        protected T AddItem(IntPtr hItem) { return InsertItem(items.Count, hItem); }

        /// <summary>
        /// The wrapper joins the list before it gets Owner. If the insert fails, the new wrapper is
        /// detached and disposed, and the error is rethrown.
        /// </summary>
        protected T InsertItem(int index, IntPtr hItem)
        {
            if (hItem == IntPtr.Zero) throw new ArgumentNullException("hItem");

            T item = fromHandle(hItem);
            try
            {
                InsertItem(index, item);
                item.Owner = Owner;
            }
            catch
            {
                item.Owner = null;
                item.Dispose();
                throw;
            }
            return item;
        }

        protected virtual void OnRefreshItem(T item) { }

        /// <summary>
        /// Example: with old wrappers A (handle h1) and B (h2) and native handles h2 and h3, B is
        /// reused and passed to OnRefreshItem. A new wrapper is built for h3, and A, still left in
        /// oldItemsArray, is disposed in the finally block.
        /// </summary>
        protected void RefreshItems()
        {
            int oldCount = items == null ? 0 : items.Count;
            T[] oldItemsArray = null;
            if (oldCount != 0)
            {
                oldItemsArray = new T[oldCount];
                items.CopyTo(oldItemsArray, 0);
                // The list is emptied first, so matching reads only the snapshot, and nulling a
                // matched slot lets each old wrapper be reused once.
                items.Clear();
            }
            try
            {
                int count;
                IntPtr thisHandle = Owner.Handle;
                NResult.Check(getCount(thisHandle, out count));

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
                        NResult.Check(get(thisHandle, i, out handle));

                        bool found = false;
                        for (int j = 0; j != oldCount; j++)
                        {
                            T item = oldItemsArray[j];
                            if (item != null && item.Handle == handle)
                            {
                                items.Add(item);
                                oldItemsArray[j] = null;
                                found = true;
                                OnRefreshItem(item);
                                break;
                            }
                        }
                        if (!found)
                        {
                            T item = fromHandle(handle);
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
                    // Keeps the owner reachable until the native calls that used its raw handle
                    // have finished.
                    GC.KeepAlive(Owner);
                }
                catch
                {
                    // On failure, every wrapper already placed in the new list, whether reused or
                    // new, is disposed and the list is left empty. The finally block then disposes
                    // the unmatched old wrappers, so no wrapper outlives a failed refresh.
                    DisposeItems();
                    throw;
                }
                Touch();
            }
            finally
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
        /// Removes the item without detaching or disposing it, so it keeps its Owner and the caller
        /// takes it over.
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
            // Linear scan that returns the first index whose wrapper has the given handle, or -1.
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
                // Returns null instead of throwing when no item has the handle.
                return i == -1 ? null : items[i];
            }
        }

        #endregion
    }
}
