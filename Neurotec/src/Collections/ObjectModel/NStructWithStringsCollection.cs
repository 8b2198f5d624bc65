/*
 * Base for native lists of structs that carry strings. The derived class does the native work in
 * GetStruct, SetStruct, AddStruct and InsertStruct, and this class adds GC.KeepAlive on Owner and
 * the change notifications. No delegate checks or NResult.Check calls happen here, so any status
 * checking belongs to the abstract implementations.
 */
using System;

namespace Neurotec.Collections.ObjectModel
{
    public abstract class NStructWithStringsCollection<T> : NSimpleCollection<T> where T : struct
    {
        #region Methods

        protected abstract T GetStruct(IntPtr hOwner, int index);

        protected abstract void SetStruct(IntPtr hOwner, int index, T value);

        /// <summary>
        /// AddInternal uses the returned int as the new item's index.
        /// </summary>
        protected abstract int AddStruct(IntPtr hOwner, T value);

        protected abstract void InsertStruct(IntPtr hOwner, int index, T value);

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Only the count, capacity and removal delegates are taken; reads and writes go through
        /// the abstract methods.
        /// </summary>
        protected NStructWithStringsCollection(NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
        {

        }

        #endregion

        protected sealed override T GetInternal(int index)
        {
            T value = GetStruct(Owner.Handle, index);
            // Keeps Owner reachable until GetStruct has finished with its handle.
            GC.KeepAlive(Owner);
            return value;
        }

        protected sealed override void SetInternal(int index, T value)
        {
            SetStruct(Owner.Handle, index, value);
            GC.KeepAlive(Owner);
            OnSetItem(index);
        }

        protected sealed override int AddInternal(T value)
        {
            int index = AddStruct(Owner.Handle, value);
            GC.KeepAlive(Owner);

            // -1 is treated as no item added, so OnInsertItem is skipped and -1 is returned.
            if (index != -1)
            {
                OnInsertItem(index);
            }
            return index;
        }

        protected sealed override void InsertInternal(int index, T value)
        {
            InsertStruct(Owner.Handle, index, value);
            GC.KeepAlive(Owner);

            OnInsertItem(index);
        }
    }
}
