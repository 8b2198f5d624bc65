/*
 * Exposes a native list of plain values owned by an NObject as an NSimpleCollection<T>, passing T
 * by value to delegates supplied by the derived class. Each call passes Owner.Handle, checks the
 * status with NResult.Check and keeps Owner alive with GC.KeepAlive. Successful changes report the
 * affected index through OnSetItem, OnInsertItem or OnRemoveItemRange. The protected constructors
 * offer either a fully editable list whose removal falls back to the base class, or an
 * append-and-remove list that learns indices from native code but cannot set or insert. CopyTo
 * fills the caller's array in one getAll call, either directly or through a staging buffer,
 * depending on T's native type.
 */
using System;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
    public abstract class NValueCollection<T> : NSimpleCollection<T> where T : struct
    {
        #region Native methods

        #region Delegates

        protected delegate int AddDelegate(IntPtr handle, T value);
        protected delegate int AddWithIndexDelegate(IntPtr handle, T value, out int index);
        protected delegate int GetAllDelegate(IntPtr handle, IntPtr arValues, int valueLength);
        protected delegate int GetDelegate(IntPtr handle, int index, out T value);
        protected delegate int InsertDelegate(IntPtr handle, int index, T value);
        protected delegate int RemoveDelegate(IntPtr handle, T value, out int index);
        protected delegate int SetDelegate(IntPtr handle, int index, T value);

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// get and getAll are set by every constructor. set, add and insert are set only by the
        /// editable constructor, and addWithIndex and remove only by the other one.
        /// </summary>
        private GetDelegate get;
        private GetAllDelegate getAll;
        private SetDelegate set;
        private AddDelegate add;
        private AddWithIndexDelegate addWithIndex;
        private InsertDelegate insert;
        private RemoveDelegate remove;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Requires get and getAll; remove may be null, in which case RemoveInternal uses the base
        /// class.
        /// </summary>
        private NValueCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            GetDelegate get, GetAllDelegate getAll,
            RemoveDelegate remove,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
        {
            if (get == null)
            {
                throw new ArgumentNullException(nameof(get));
            }
            if (getAll == null)
            {
                throw new ArgumentNullException(nameof(getAll));
            }

            this.get = get;
            this.getAll = getAll;
            this.remove = remove;
        }

        /// <summary>
        /// Editable list: set, add and insert are all required, and remove is passed as null.
        /// </summary>
        protected NValueCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            GetDelegate get, GetAllDelegate getAll,
            SetDelegate set, AddDelegate add, InsertDelegate insert,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, getAll, null, removeAt, removeRange, clear)
        {
            if (set == null)
            {
                throw new ArgumentNullException(nameof(set));
            }
            if (add == null)
            {
                throw new ArgumentNullException(nameof(add));
            }
            if (insert == null)
            {
                throw new ArgumentNullException(nameof(insert));
            }

            this.set = set;
            this.add = add;
            this.insert = insert;
        }

        /// <summary>
        /// set, add and insert stay null, so SetInternal and InsertInternal throw
        /// NotSupportedException and AddInternal takes the addWithIndex path.
        /// </summary>
        protected NValueCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            GetDelegate get, GetAllDelegate getAll,
            AddWithIndexDelegate addWithIndex,
            RemoveDelegate remove,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, getAll, remove, removeAt, removeRange, clear)
        {
            if (addWithIndex == null)
            {
                throw new ArgumentNullException(nameof(addWithIndex));
            }

            this.addWithIndex = addWithIndex;
        }

        #endregion

        #region Methods

        protected sealed override T GetInternal(int index)
        {
            T value;
            NResult.Check(get(Owner.Handle, index, out value));
            // Keeps Owner reachable until the native get has finished with its handle.
            GC.KeepAlive(Owner);
            return value;
        }

        protected sealed override void SetInternal(int index, T value)
        {
            if (set == null)
            {
                throw new NotSupportedException();
            }

            NResult.Check(set(Owner.Handle, index, value));
            GC.KeepAlive(Owner);
            OnSetItem(index);
        }

        protected sealed override int AddInternal(T value)
        {
            int index;
            if (add != null)
            {
                // add gives no index, so the count before the call is taken; with 2 values, the
                // new one is at index 2.
                index = Count;
                NResult.Check(add(Owner.Handle, value));
            }
            else
            {
                // Reached only when add is null. With these constructors, that means addWithIndex
                // was required to be non-null.
                NResult.Check(addWithIndex(Owner.Handle, value, out index));
            }
            GC.KeepAlive(Owner);

            if (index != -1)
            {
                OnInsertItem(index);
            }
            return index;
        }

        protected sealed override void InsertInternal(int index, T value)
        {
            if (insert == null)
            {
                throw new NotSupportedException();
            }

            NResult.Check(insert(Owner.Handle, index, value));
            GC.KeepAlive(Owner);
            OnInsertItem(index);
        }

        protected sealed override int RemoveInternal(T value)
        {
            if (remove == null)
            {
                // The editable-list constructor passes a null remove, so removal by value is left
                // to the base class.
                return base.RemoveInternal(value);
            }

            int index;
            NResult.Check(remove(Owner.Handle, value, out index));
            GC.KeepAlive(Owner);

            // -1 means the value was not found: the caller gets -1 and no removal is reported.
            if (index != -1)
            {
                OnRemoveItemRange(index, 1);
            }
            return index;
        }

        public sealed override void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            int count = Count;
            // Example: Count 4, arrayIndex 3 and array length 6 give 7 > 6, so the copy is refused
            // before native code runs.
            if (arrayIndex + count > array.Length)
            {
                throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
            }

            // A T whose native type is T itself is filled in place. Any other T goes through a
            // buffer created for typeof(T) and is copied into the array after getAll succeeds.
            if (NCore.GetNativeType(typeof(T)) == typeof(T))
            {
                using (NBuffer buffer = new NBuffer(array, arrayIndex, count))
                {
                    // The checked result must equal count; any other number throws a generic
                    // Exception.
                    if (NResult.Check(getAll(Owner.Handle, buffer.Ptr, buffer.Count)) != count)
                    {
                        throw new Exception("Unexpected returned count");
                    }
                    GC.KeepAlive(Owner);
                }
            }
            else
            {
                using (NBuffer buffer = new NBuffer(typeof(T), count))
                {
                    if (NResult.Check(getAll(Owner.Handle, buffer.Ptr, buffer.Count)) != count)
                    {
                        throw new Exception("Unexpected returned count");
                    }
                    GC.KeepAlive(Owner);
                    buffer.CopyTo(array, arrayIndex);
                }
            }
        }

        #endregion
    }
}
