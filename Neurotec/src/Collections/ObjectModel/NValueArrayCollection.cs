/*
 * Exposes native arrays of plain values as an NArrayCollection over a base collection, addressing
 * each value by baseIndex and index. T is passed by value, and a native remove-by-value delegate
 * is supported, with the base class Remove as fallback when none was supplied. Each call passes
 * Owner.Handle to a derived-class delegate, checks the status with NResult.Check and keeps Owner
 * alive with GC.KeepAlive. Successful changes call OnSetItem, OnInsertItem or OnRemoveItemRange
 * with the baseIndex, then Touch. CopyTo reads a whole array in one getAll call: directly when T's
 * native type is T itself, and through an intermediate buffer otherwise.
 */
using System;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
    public abstract class NValueArrayCollection<T, TBase> : NArrayCollection<T, TBase> where T : struct
    {
        #region Native methods

        #region Delegates

        protected delegate int AddDelegate(IntPtr handle, int baseIndex, T value);
        protected delegate int AddWithIndexDelegate(IntPtr handle, int baseIndex, T value, out int index);
        protected delegate int GetAllDelegate(IntPtr handle, int baseIndex, IntPtr arValues, int valueLength);
        protected delegate int GetDelegate(IntPtr handle, int baseIndex, int index, out T value);
        protected delegate int InsertDelegate(IntPtr handle, int baseIndex, int index, T value);
        protected delegate int RemoveDelegate(IntPtr handle, int baseIndex, T value, out int index);
        protected delegate int SetDelegate(IntPtr handle, int baseIndex, int index, T value);

        #endregion

        #endregion

        #region Fields

        /// <summary>
        /// get and getAll are required; any other delegate may be null, in which case the method
        /// that needs it throws or falls back.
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
        /// Rejects a null get or getAll; remove may be null.
        /// </summary>
        private NValueArrayCollection(NObject owner, NCollection<TBase> baseCollection,
            GetCountDelegate getCount,
            GetDelegate get, GetAllDelegate getAll,
            RemoveDelegate remove,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : base(owner, baseCollection, getCount, removeAt, removeRange, clear)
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
        /// Passes null for remove, so Remove uses the base implementation. add and insert are
        /// stored without a null check.
        /// </summary>
        protected NValueArrayCollection(NObject owner, NCollection<TBase> baseCollection,
            GetCountDelegate getCount,
            GetDelegate get, GetAllDelegate getAll,
            SetDelegate set, AddDelegate add, InsertDelegate insert,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, baseCollection, getCount, get, getAll, null, removeAt, removeRange, clear)
        {
            if (set == null)
            {
                throw new ArgumentNullException(nameof(set));
            }

            this.set = set;
            this.add = add;
            this.insert = insert;
        }

        /// <summary>
        /// addWithIndex and remove are stored without null checks. set, add and insert stay null,
        /// so Set and Insert throw NotSupportedException.
        /// </summary>
        protected NValueArrayCollection(NObject owner, NCollection<TBase> baseCollection,
            GetCountDelegate getCount,
            GetDelegate get, GetAllDelegate getAll,
            AddWithIndexDelegate addWithIndex,
            RemoveDelegate remove,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, baseCollection, getCount, get, getAll, remove, removeAt, removeRange, clear)
        {
            this.addWithIndex = addWithIndex;
        }

        #endregion

        #region Methods

        public override T Get(int baseIndex, int index)
        {
            T value;
            NResult.Check(get(Owner.Handle, baseIndex, index, out value));
            // Keeps Owner reachable until the native get has finished with its handle.
            GC.KeepAlive(Owner);
            return value;
        }

        public override void CopyTo(int baseIndex, T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            // Example: GetCount(baseIndex) 5, arrayIndex 6 and array length 10 give 11 > 10, so
            // ArgumentException is thrown.
            int count = GetCount(baseIndex);
            if (arrayIndex + count > array.Length)
            {
                throw new ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");
            }

            // When NCore.GetNativeType maps T to itself, native code can write into the caller's
            // array directly. Otherwise a separate buffer is filled and copied afterwards.
            if (NCore.GetNativeType(typeof(T)) == typeof(T))
            {
                using (NBuffer buffer = new NBuffer(array, arrayIndex, count))
                {
                    if (NResult.Check(getAll(Owner.Handle, baseIndex, buffer.Ptr, buffer.Count)) != count)
                    {
                        throw new Exception("Unexpected returned count");
                    }
                    GC.KeepAlive(Owner);
                }
            }
            else
            {
                // The buffer is created for typeof(T) and count values; buffer.CopyTo moves its
                // contents into the array only after the returned count has matched.
                using (NBuffer buffer = new NBuffer(typeof(T), count))
                {
                    if (NResult.Check(getAll(Owner.Handle, baseIndex, buffer.Ptr, buffer.Count)) != count)
                    {
                        throw new Exception("Unexpected returned count");
                    }
                    GC.KeepAlive(Owner);
                    buffer.CopyTo(array, arrayIndex);
                }
            }
        }

        public override void Set(int baseIndex, int index, T value)
        {
            if (set == null)
            {
                throw new NotSupportedException();
            }
            NResult.Check(set(Owner.Handle, baseIndex, index, value));
            GC.KeepAlive(Owner);
            OnSetItem(baseIndex, index);
            Touch();
        }

        public override int Add(int baseIndex, T value)
        {
            int index;
            if (add != null)
            {
                // add reports no index, so the count before appending is used as the new index;
                // with 0 values, the first one gets index 0.
                index = GetCount(baseIndex);
                NResult.Check(add(Owner.Handle, baseIndex, value));
            }
            else if (addWithIndex != null)
            {
                NResult.Check(addWithIndex(Owner.Handle, baseIndex, value, out index));
            }
            else
            {
                // Reached when neither add nor addWithIndex was supplied, for example through the
                // addWithIndex constructor with a null delegate.
                throw new NotSupportedException();
            }
            GC.KeepAlive(Owner);

            if (index != -1)
            {
                OnInsertItem(baseIndex, index);
                Touch();
            }
            return index;
        }

        public override void Insert(int baseIndex, int index, T value)
        {
            if (insert == null)
            {
                throw new NotSupportedException();
            }

            NResult.Check(insert(Owner.Handle, baseIndex, index, value));
            GC.KeepAlive(Owner);
            OnInsertItem(baseIndex, index);
            Touch();
        }

        public override int Remove(int baseIndex, T value)
        {
            // When no native remove-by-value delegate was supplied, the base class Remove handles
            // lookup and removal.
            if (remove == null)
            {
                return base.Remove(baseIndex, value);
            }

            int index;
            NResult.Check(remove(Owner.Handle, baseIndex, value, out index));
            GC.KeepAlive(Owner);

            // -1 means the value was not found. Only a found value is reported, as a one-item
            // range removal followed by Touch.
            if (index != -1)
            {
                OnRemoveItemRange(baseIndex, index, 1);
                Touch();
            }
            return index;
        }

        #endregion
    }
}
