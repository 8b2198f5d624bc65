/*
 * Backs a native list of structs that may contain strings, leaving the per-item native calls to
 * subclasses through four abstract methods that take the owner's raw handle. The base class wraps
 * each call, keeps the owner alive across it, and reports changes through OnSetItem or
 * OnInsertItem. AddStruct must return the index of the new item, which is passed to OnInsertItem
 * and returned to the caller.
 */
using System;

namespace Neurotec
{
    /// <summary>
    /// Provides a base class for a collection of structures which may contain strings.
    /// </summary>
    public abstract class NStructWithStringsCollection<T> : NSimpleCollection<T>
        where T : struct
    {
        #region Protected methods

        /// <summary>
        /// Called with a handle read from Owner; the caller, not the override, keeps the owner
        /// alive after the call.
        /// </summary>
        protected abstract T GetStruct(IntPtr hOwner, int index);

        protected abstract void SetStruct(IntPtr hOwner, int index, T value);

        protected abstract int AddStruct(IntPtr hOwner, T value);

        protected abstract void InsertStruct(IntPtr hOwner, int index, T value);

        #endregion

        protected NStructWithStringsCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity,
            SetCapacityDelegate setCapacity,
            RemoveAtDelegate removeAt,
            RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
        {
        }

        protected sealed override T GetInternal(int index)
        {
            T value = GetStruct(Owner.Handle, index);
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
            // The index from AddStruct is passed unchanged to OnInsertItem and returned, so the
            // override decides what index callers see.
            int index = AddStruct(Owner.Handle, value);
            GC.KeepAlive(Owner);
            OnInsertItem(index);
            return index;
        }

        protected sealed override void InsertInternal(int index, T value)
        {
            InsertStruct(Owner.Handle, index, value);
            GC.KeepAlive(Owner);
            OnInsertItem(index);
        }

        public sealed override void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // Checked before any element is written; arrayIndex 1 with Count 4 needs an array
            // length of at least 5.
            int count = Count;
            if (arrayIndex + count > array.Length)
            {
                throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
            }
            // The handle is read once and the owner is kept alive until after the loop; items are
            // read one at a time because no bulk read exists here.
            IntPtr hOwner = Owner.Handle;
            for (int i = 0; i < count; i++)
            {
                array[arrayIndex + i] = GetStruct(hOwner, i);
            }
            GC.KeepAlive(Owner);
        }
    }
}
