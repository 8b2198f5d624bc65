/*
 * Exposes a native list of struct values owned by an NObject as an NSimpleCollection<T>, with no
 * base collection or baseIndex involved. Each operation calls a delegate supplied by the derived
 * class with Owner.Handle, passing structs by reference as input, checks the int result with
 * NResult.Check and then keeps Owner alive with GC.KeepAlive. The protected constructors offer two
 * shapes: a fully editable list that appends without learning the index, or a list that appends
 * and gets the index back but has no set or insert. Successful changes report the affected index
 * through OnSetItem or OnInsertItem. CopyTo reads the whole list with one getAll call.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
    public abstract class NStructCollection<T> : NSimpleCollection<T> where T : struct
    {
        #region Native methods

        #region Delegates

        protected delegate int AddDelegate(IntPtr handle, [In] ref T value);
        protected delegate int AddWithIndexDelegate(IntPtr handle, [In] ref T value, out int index);
        protected delegate int GetAllDelegate(IntPtr handle, IntPtr arValues, int valueLength);
        protected delegate int GetDelegate(IntPtr handle, int index, out T value);
        protected delegate int InsertDelegate(IntPtr handle, int index, [In] ref T value);
        protected delegate int SetDelegate(IntPtr handle, int index, [In] ref T value);

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// get and getAll are set by every constructor; set, add and insert stay null in the
        /// addWithIndex constructor.
        /// </summary>
        private GetDelegate get;
        private GetAllDelegate getAll;
        private SetDelegate set;
        private AddDelegate add;
        private AddWithIndexDelegate addWithIndex;
        private InsertDelegate insert;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Rejects a null get or getAll; the count, capacity and removal delegates go to
        /// NSimpleCollection.
        /// </summary>
        private NStructCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            GetDelegate get, GetAllDelegate getAll,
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
        }

        /// <summary>
        /// All three mutating delegates are required, so with this constructor SetInternal and
        /// InsertInternal never throw NotSupportedException.
        /// </summary>
        protected NStructCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            GetDelegate get, GetAllDelegate getAll,
            SetDelegate set, AddDelegate add, InsertDelegate insert,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, getAll, removeAt, removeRange, clear)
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
        /// Only appending is possible: set and insert stay null, so SetInternal and InsertInternal
        /// throw NotSupportedException.
        /// </summary>
        protected NStructCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            GetDelegate get, GetAllDelegate getAll,
            AddWithIndexDelegate addWithIndex,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, getAll, removeAt, removeRange, clear)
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
            // Keeps Owner reachable until the native get has finished using its handle.
            GC.KeepAlive(Owner);
            return value;
        }

        protected sealed override void SetInternal(int index, T value)
        {
            if (set == null)
            {
                throw new NotSupportedException();
            }

            NResult.Check(set(Owner.Handle, index, ref value));
            GC.KeepAlive(Owner);
            OnSetItem(index);
        }

        protected sealed override int AddInternal(T value)
        {
            int index;
            if (add != null)
            {
                // add returns no index, so Count is read before the native append; with 5 items,
                // the new struct gets index 5.
                index = Count;
                NResult.Check(add(Owner.Handle, ref value));
            }
            else
            {
                // Used when add is null. With the constructors shown, that means addWithIndex was
                // required to be non-null.
                NResult.Check(addWithIndex(Owner.Handle, ref value, out index));
            }
            GC.KeepAlive(Owner);

            // A -1 from addWithIndex is returned to the caller without calling OnInsertItem.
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

            NResult.Check(insert(Owner.Handle, index, ref value));
            GC.KeepAlive(Owner);
            OnInsertItem(index);
        }

        public sealed override void CopyTo(T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            // Example: Count 3, arrayIndex 0 and array length 2 give 3 > 2, so ArgumentException
            // is thrown before any native call.
            int count = Count;
            if (arrayIndex + count > array.Length)
            {
                throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
            }

            // getAll writes into the array from arrayIndex on through the buffer pointer. A
            // checked result other than count throws a generic Exception.
            using (NBuffer buffer = new NBuffer(array, arrayIndex, count))
            {
                if (NResult.Check(getAll(Owner.Handle, buffer.Ptr, buffer.Count)) != count)
                {
                    throw new Exception("Unexpected returned count");
                }
                GC.KeepAlive(Owner);
            }
        }

        #endregion
    }
}
