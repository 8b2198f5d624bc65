/*
 * Adapts a native string list owned by an NObject to NSimpleCollection<string>. Each read and
 * write passes a delegate, with the index or value, to Owner.GetString or Owner.SetString. The
 * protected constructors decide which delegates exist, so a derived class chooses whether the list
 * can be set, appended to (with the new index known in advance or returned by native code),
 * inserted into, or removed from by value. An operation whose delegate is absent throws
 * NotSupportedException, except removal by value, which falls back to the base class. After a
 * successful change, OnSetItem, OnInsertItem or OnRemoveItemRange is called with the affected
 * index.
 */
using System;

namespace Neurotec.Collections.ObjectModel
{
    public abstract class NStringCollection : NSimpleCollection<string>
    {
        #region Fields

        /// <summary>
        /// get is the only delegate that every constructor requires; the others stay null when the
        /// chosen constructor does not take them.
        /// </summary>
        private NObject.GetStringWithHandleAndIndex get;
        private NObject.SetStringWithHandleAndIndex set;
        /// <summary>
        /// add and addWithIndex are alternatives: AddInternal prefers add and uses addWithIndex
        /// only when add is null.
        /// </summary>
        private NObject.SetStringWithHandle add;
        private NObject.SetStringWithHandleAndOutIndex addWithIndex;
        private NObject.SetStringWithHandleAndIndex insert;
        /// <summary>
        /// Only the last constructor sets remove; when it is null, RemoveInternal defers to the
        /// base class.
        /// </summary>
        private NObject.SetStringWithHandleAndOutIndex remove;

        #endregion

        #region Constructors and destructors

        /// <summary>
        /// All protected constructors chain here. It rejects a null get and stores remove, which
        /// may be null.
        /// </summary>
        private NStringCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            NObject.GetStringWithHandleAndIndex get, NObject.SetStringWithHandleAndOutIndex remove,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
        {
            if (get == null)
            {
                throw new ArgumentNullException(nameof(get));
            }

            this.get = get;
            this.remove = remove;
        }

        /// <summary>
        /// Fully editable list where appending does not report an index; null is passed for remove,
        /// so removal by value uses the base fallback.
        /// </summary>
        protected NStringCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            NObject.GetStringWithHandleAndIndex get, NObject.SetStringWithHandleAndIndex set,
            NObject.SetStringWithHandle add, NObject.SetStringWithHandleAndIndex insert,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, null, removeAt, removeRange, clear)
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
        /// Same as the previous constructor, except that appending gets the new index back from
        /// native code.
        /// </summary>
        protected NStringCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            NObject.GetStringWithHandleAndIndex get, NObject.SetStringWithHandleAndIndex set, NObject.SetStringWithHandleAndOutIndex addWithIndex,
            NObject.SetStringWithHandleAndIndex insert,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, null, removeAt, removeRange, clear)
        {
            if (set == null)
            {
                throw new ArgumentNullException(nameof(set));
            }
            if (addWithIndex == null)
            {
                throw new ArgumentNullException(nameof(addWithIndex));
            }
            if (insert == null)
            {
                throw new ArgumentNullException(nameof(insert));
            }

            this.set = set;
            this.addWithIndex = addWithIndex;
            this.insert = insert;
        }

        /// <summary>
        /// Append and remove-by-value list: set and insert stay null, so SetInternal and
        /// InsertInternal throw NotSupportedException.
        /// </summary>
        protected NStringCollection(
            NObject owner,
            GetCountDelegate getCount,
            GetCapacityDelegate getCapacity, SetCapacityDelegate setCapacity,
            NObject.GetStringWithHandleAndIndex get, NObject.SetStringWithHandleAndOutIndex addWithIndex, NObject.SetStringWithHandleAndOutIndex remove,
            RemoveAtDelegate removeAt, RemoveRangeDelegate removeRange,
            ClearDelegate clear)
            : this(owner, getCount, getCapacity, setCapacity, get, remove, removeAt, removeRange, clear)
        {
            if (addWithIndex == null)
            {
                throw new ArgumentNullException(nameof(addWithIndex));
            }

            this.addWithIndex = addWithIndex;
        }

        #endregion

        #region Methods

        protected sealed override string GetInternal(int index)
        {
            return Owner.GetString(get, index);
        }

        protected sealed override void SetInternal(int index, string value)
        {
            if (set == null)
            {
                throw new NotSupportedException();
            }
            Owner.SetString(set, index, value);
            OnSetItem(index);
        }

        protected sealed override int AddInternal(string value)
        {
            int index;
            if (add != null)
            {
                // The native add returns no index, so the position is taken as the count before
                // appending; for example, Count 3 means the new string sits at index 3.
                index = Count;
                Owner.SetString(add, value);
            }
            else
            {
                // Reached only when add is null. Every protected constructor that leaves add null
                // requires addWithIndex, so this delegate is set.
                Owner.SetString(addWithIndex, value, out index);
            }

            // An index of -1 is treated as nothing added: OnInsertItem is skipped and -1 is
            // returned to the caller.
            if (index != -1)
            {
                OnInsertItem(index);
            }
            return index;
        }

        protected sealed override void InsertInternal(int index, string value)
        {
            if (insert == null)
            {
                throw new NotSupportedException();
            }

            Owner.SetString(insert, index, value);
            OnInsertItem(index);
        }

        protected sealed override int RemoveInternal(string value)
        {
            // When no native remove-by-value function was supplied, the base class implementation
            // handles the removal.
            if (remove == null)
            {
                return base.RemoveInternal(value);
            }

            int index;
            Owner.SetString(remove, value, out index);

            // -1 means the value was not found, so no removal is reported.
            if (index != -1)
            {
                OnRemoveItemRange(index, 1);
            }
            return index;
        }

        #endregion
    }
}
