/*
 * Exposes native arrays of structs, grouped by a base index, as a typed collection whose reads and
 * writes go through delegates supplied by a derived class. Each operation passes Owner.Handle and
 * the base index to its delegate, hands the returned status to NResult.Check, and keeps the owner
 * reachable until the call returns. Set, Add and Insert then call OnSetItem or OnInsertItem and
 * Touch. An operation whose delegate was not supplied throws NotSupportedException.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
    public abstract class NStructArrayCollection<T, TBase> : NArrayCollection<T, TBase> where T : struct
    {
        #region Delegates

        /// <summary>
        /// Each delegate returns a native status code that callers pass to NResult.Check, and
        /// structs go by reference as input only.
        /// </summary>
        protected delegate int AddDelegate(IntPtr handle, int baseIndex, [In] ref T value);

        protected delegate int AddWithIndexDelegate(IntPtr handle, int baseIndex, [In] ref T value, out int index);

        protected delegate int GetAllDelegate(IntPtr handle, int baseIndex, IntPtr arValues);

        protected delegate int GetDelegate(IntPtr handle, int baseIndex, int index, out T value);

        protected delegate int InsertDelegate(IntPtr handle, int baseIndex, int index, [In] ref T value);

        protected delegate int SetDelegate(IntPtr handle, int baseIndex, int index, [In] ref T value);

        #endregion

        private GetDelegate _get;
        private GetAllDelegate _getAll;
        private SetDelegate _set;
        private AddDelegate _add;
        private AddWithIndexDelegate _addWithIndex;
        private InsertDelegate _insert;

        /// <summary>
        /// Requires get, getAll and set, but add and insert may be null. If add is null, Add throws
        /// NotSupportedException, because this constructor never sets addWithIndex.
        /// </summary>
        protected NStructArrayCollection(NObject owner, NCollection<TBase> baseCollection, GetCountDelegate getCount, GetDelegate get, GetAllDelegate getAll, SetDelegate set, AddDelegate add, InsertDelegate insert, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange, ClearDelegate clear)
            : base(owner, baseCollection, getCount, removeAt, removeRange, clear)
        {
            if (get == null)
            {
                throw new ArgumentNullException("get");
            }
            if (getAll == null)
            {
                throw new ArgumentNullException("getAll");
            }
            if (set == null)
            {
                throw new ArgumentNullException("set");
            }

            this._get = get;
            this._getAll = getAll;
            this._set = set;
            this._add = add;
            this._insert = insert;
        }

        /// <summary>
        /// Leaves set and insert unset, so Set and Insert always throw NotSupportedException. Add
        /// relies on addWithIndex, which may itself be null.
        /// </summary>
        protected NStructArrayCollection(NObject owner, NCollection<TBase> baseCollection, GetCountDelegate getCount, GetDelegate get, GetAllDelegate getAll, AddWithIndexDelegate addWithIndex, RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange, ClearDelegate clear)
            : base(owner, baseCollection, getCount, removeAt, removeRange, clear)
        {
            if (get == null)
            {
                throw new ArgumentNullException("get");
            }
            if (getAll == null)
            {
                throw new ArgumentNullException("getAll");
            }

            this._get = get;
            this._getAll = getAll;
            this._addWithIndex = addWithIndex;
        }

        public override T Get(int baseIndex, int index)
        {
            T value;
            NResult.Check(_get(Owner.Handle, baseIndex, index, out value));
            // Keeps the owner reachable until after the native call, so it cannot be collected
            // while its handle is in use.
            GC.KeepAlive(Owner);
            return value;
        }

        public override void CopyTo(int baseIndex, T[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // For example, a 5-element array with arrayIndex 2 has room for 3 items, and a count
            // of 4 throws.
            if ((arrayIndex + GetCount(baseIndex)) > array.Length)
            {
                throw new ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");
            }

            // Pinning stops the garbage collector from moving the array while native code writes
            // into it.
            GCHandle gcHandle = GCHandle.Alloc(array, GCHandleType.Pinned);
            try
            {
                // The destination is the pinned array's address plus arrayIndex times the
                // marshaled struct size. With arrayIndex 2 and an 8-byte struct, writing starts 16
                // bytes in.
                NResult.Check(_getAll(Owner.Handle, baseIndex, new IntPtr(gcHandle.AddrOfPinnedObject().ToInt64() + (long)arrayIndex * Marshal.SizeOf(typeof(T)))));
                GC.KeepAlive(Owner);
            }
            finally
            {
                // Runs even when the native call or the check throws, so the pin is always
                // released.
                gcHandle.Free();
            }
        }

        public override void Set(int baseIndex, int index, T value)
        {
            if (_set == null)
            {
                throw new NotSupportedException();
            }

            NResult.Check(_set(Owner.Handle, baseIndex, index, ref value));
            GC.KeepAlive(Owner);
            OnSetItem(baseIndex, index);
            Touch();
        }

        public override int Add(int baseIndex, T value)
        {
            int index;
            if (_add != null)
            {
                // The count is read before adding, so the returned index assumes the item lands at
                // the end. With 3 items, the new one is reported at index 3.
                index = GetCount(baseIndex);
                NResult.Check(_add(Owner.Handle, baseIndex, ref value));
            } else if (_addWithIndex != null)
            {
                NResult.Check(_addWithIndex(Owner.Handle, baseIndex, ref value, out index));
            } else
            {
                throw new NotSupportedException();
            }
            
            GC.KeepAlive(Owner);
            // Notifies with the index found above, whichever of the two add delegates produced it.
            OnInsertItem(baseIndex, index);
            Touch();

            return index;
        }

        public override void Insert(int baseIndex, int index, T value)
        {
            if (_insert == null)
            {
                throw new NotSupportedException();
            }

            NResult.Check(_insert(Owner.Handle, baseIndex, index, ref value));
            GC.KeepAlive(Owner);
            OnInsertItem(baseIndex, index);
            Touch();
        }
    }
}
