/*
 * Exposes struct values held by native code as an NArrayCollection over a base collection, with
 * each value addressed by a baseIndex plus an item index. Each operation passes Owner.Handle, the
 * baseIndex and the struct by reference to a delegate supplied by the derived class. The int
 * result goes through NResult.Check, and then GC.KeepAlive holds Owner until the native call is
 * over. Successful changes call OnSetItem or OnInsertItem with both indices and then Touch. get
 * and getAll are required; set, add, addWithIndex and insert depend on the constructor, and a
 * missing one makes the matching method throw NotSupportedException.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.IO;

namespace Neurotec.Collections.ObjectModel
{
    public abstract class NStructArrayCollection<T, TBase> : NArrayCollection<T, TBase> where T : struct
    {
        #region Native methods

        #region Delegates

        /// <summary>
        /// [In] ref passes the struct by reference and marks it as input only. The int result is
        /// the status handed to NResult.Check.
        /// </summary>
        protected delegate int AddDelegate(IntPtr handle, int baseIndex, [In] ref T value);
        protected delegate int AddWithIndexDelegate(IntPtr handle, int baseIndex, [In] ref T value, out int index);
        /// <summary>
        /// CopyTo compares the checked result of this call with the count it expects for the
        /// baseIndex.
        /// </summary>
        protected delegate int GetAllDelegate(IntPtr handle, int baseIndex, IntPtr arValues, int valueLength);
        protected delegate int GetDelegate(IntPtr handle, int baseIndex, int index, out T value);
        protected delegate int InsertDelegate(IntPtr handle, int baseIndex, int index, [In] ref T value);
        protected delegate int SetDelegate(IntPtr handle, int baseIndex, int index, [In] ref T value);

        #endregion

        #endregion

        #region Fields

        private GetDelegate get;
        private GetAllDelegate getAll;
        private SetDelegate set;
        private AddDelegate add;
        private AddWithIndexDelegate addWithIndex;
        private InsertDelegate insert;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// Requires get and getAll and leaves every mutating delegate null.
        /// </summary>
        private NStructArrayCollection(NObject owner, NCollection<TBase> baseCollection,
            GetCountDelegate getCount,
            GetDelegate get, GetAllDelegate getAll,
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
        }

        /// <summary>
        /// set is required, but add and insert are stored unchecked and may be null. If add is
        /// null, Add finds addWithIndex null too and throws; if insert is null, Insert throws.
        /// </summary>
        protected NStructArrayCollection(NObject owner, NCollection<TBase> baseCollection,
            GetCountDelegate getCount,
            GetDelegate get, GetAllDelegate getAll,
            SetDelegate set, AddDelegate add, InsertDelegate insert,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, baseCollection, getCount, get, getAll, removeAt, removeRange, clear)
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
        /// addWithIndex is not checked for null. Because set, add and insert are never assigned
        /// here, Set and Insert throw NotSupportedException, and Add throws too if addWithIndex is
        /// null.
        /// </summary>
        protected NStructArrayCollection(NObject owner, NCollection<TBase> baseCollection,
            GetCountDelegate getCount,
            GetDelegate get, GetAllDelegate getAll,
            AddWithIndexDelegate addWithIndex,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, baseCollection, getCount, get, getAll, removeAt, removeRange, clear)
        {
            this.addWithIndex = addWithIndex;
        }

        #endregion

        #region Methods

        public override T Get(int baseIndex, int index)
        {
            T value;
            // GC.KeepAlive after the call keeps Owner reachable, so the object behind Owner.Handle
            // cannot be collected while native code still uses the handle.
            NResult.Check(get(Owner.Handle, baseIndex, index, out value));
            GC.KeepAlive(Owner);
            return value;
        }

        public override void CopyTo(int baseIndex, T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }
            // Example: GetCount(baseIndex) 4, arrayIndex 7 and array length 10 give 11 > 10, so
            // the copy is refused before any native call.
            int count = GetCount(baseIndex);
            if (arrayIndex + count > array.Length)
            {
                throw new ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");
            }

            // getAll writes into the array from arrayIndex on through the buffer pointer. A
            // checked result other than count throws a generic Exception.
            using (NBuffer buffer = new NBuffer(array, arrayIndex, count))
            {
                if (NResult.Check(getAll(Owner.Handle, baseIndex, buffer.Ptr, buffer.Count)) != count)
                {
                    throw new Exception("Unexpected returned count");
                }
                GC.KeepAlive(Owner);
            }
        }

        public override void Set(int baseIndex, int index, T value)
        {
            if (set == null)
            {
                throw new NotSupportedException();
            }
            NResult.Check(set(Owner.Handle, baseIndex, index, ref value));
            GC.KeepAlive(Owner);
            OnSetItem(baseIndex, index);
            Touch();
        }

        public override int Add(int baseIndex, T value)
        {
            int index;
            if (add != null)
            {
                // The count of this baseIndex's array is read before appending and becomes the new
                // element's index; for example, 2 existing values give index 2.
                index = GetCount(baseIndex);
                NResult.Check(add(Owner.Handle, baseIndex, ref value));
            }
            else if (addWithIndex != null)
            {
                NResult.Check(addWithIndex(Owner.Handle, baseIndex, ref value, out index));
            }
            else
            {
                throw new NotSupportedException();
            }
            GC.KeepAlive(Owner);

            // -1 means no element was added, so neither OnInsertItem nor Touch runs.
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

            NResult.Check(insert(Owner.Handle, baseIndex, index, ref value));
            GC.KeepAlive(Owner);
            OnInsertItem(baseIndex, index);
            Touch();
        }

        #endregion
    }
}
