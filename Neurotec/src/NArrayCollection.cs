/*
 * Exposes a list of native values for each item of a base collection, addressed by a base index
 * and an inner index. The outer collection is read-only. Its Count, Version and Touch come from
 * the base collection, and reading an element copies that item's inner list into a new array.
 * Every outer mutator throws NotSupportedException. Changes go through the methods that take a
 * base index. These call the native delegates with the owner's handle, check the result with
 * NResult.Check, report the change through the OnSetItem, OnInsertItem or OnRemoveItemRange hooks,
 * and then call Touch.
 */
using System;

namespace Neurotec
{
	/// <summary>
	/// Provides a base class for collection of collections.
	/// </summary>
	/// <typeparam name="T">Type of 'list'.</typeparam>
	/// <typeparam name="TBase">Type of base collection.</typeparam>
	public abstract class NArrayCollection<T, TBase> : NCollection<T[]>
	{
		#region Delegates

		#region Delegate definitions
		
		/// <summary>
		/// Native callbacks: each receives the owner's handle and the base index that selects the
		/// inner list, and returns a result code passed to NResult.Check.
		/// </summary>
		protected delegate int ClearDelegate(
			IntPtr handle,
			int baseIndex);

		protected delegate int GetCountDelegate(
			IntPtr handle,
			int baseIndex,
			out int value);

		protected delegate int RemoveAtDelegate(
			IntPtr handle,
			int baseIndex,
			int index);

		protected delegate int RemoveRangeDelegate(
			IntPtr handle,
			int baseIndex,
			int index,
			int count);
		
		#endregion
		
		/// <summary>
		/// Supplies the outer Count and the Version this collection reports, so both always match
		/// the base collection.
		/// </summary>
		private NCollection<TBase> baseCollection;
		private GetCountDelegate getCount;		
		/// <summary>
		/// These may be null; RemoveAt and Clear then throw NotSupportedException, and RemoveRange
		/// falls back to the other delegates.
		/// </summary>
		private RemoveAtDelegate removeAt;
		private RemoveRangeDelegate removeRange;
		private ClearDelegate clear;

		#endregion

		protected NArrayCollection(
			NObject owner,
			NCollection<TBase> baseCollection,
			GetCountDelegate getCount,
			RemoveAtDelegate removeAt,
			RemoveRangeDelegate removeRange,
			ClearDelegate clear)
			: base(owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			if (baseCollection == null)
			{
				throw new ArgumentNullException("baseCollection");
			}
			// Only owner, baseCollection and getCount are required; the removal delegates may be
			// left null.
			if (getCount == null)
			{
				throw new ArgumentNullException("getCount");
			}
			this.baseCollection = baseCollection;
			this.getCount = getCount;		
			this.removeAt = removeAt;
			this.removeRange = removeRange;
			this.clear = clear;
		}

		protected sealed override T[] GetInternal(int index)
		{
			// The array is sized from the native count of that inner list and filled by the
			// subclass's CopyTo; three items at base index 1 give a three-element array.
			T[] items = new T[GetCount(index)];
			CopyTo(index, items, 0);
			return items;
		}

		protected sealed override void SetInternal(int index, T[] value)
		{
			throw new NotSupportedException();
		}

		protected sealed override int AddInternal(T[] value)
		{
			throw new NotSupportedException();
		}

		protected sealed override void InsertInternal(int index, T[] value)
		{
			throw new NotSupportedException();
		}

		protected sealed override void RemoveAtInternal(int index)
		{
			throw new NotSupportedException();
		}

		protected sealed override void RemoveRangeInternal(int index, int count)
		{
			throw new NotSupportedException();
		}

		protected sealed override void ClearInternal()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// These hooks are called after a successful native change with the base index and inner
		/// position; they do nothing unless a subclass overrides them.
		/// </summary>
		protected virtual void OnSetItem(int baseIndex, int index)
		{
		}

		protected virtual void OnInsertItem(int baseIndex, int index)
		{
		}

		protected virtual void OnRemoveItemRange(int baseIndex, int index, int count)
		{
		}

		protected internal override void Touch()
		{
			// Forwarded so that a change to any inner list is recorded on the base collection,
			// whose Version this collection reports.
			baseCollection.Touch();
		}

		protected internal override int Version
		{
			get
			{
				return baseCollection.Version;
			}
		}

		public sealed override void CopyTo(T[][] array, int arrayIndex)
		{			
			throw new NotSupportedException();
		}

		abstract public T Get(int baseIndex, int index);

		abstract public void CopyTo(int baseIndex, T[] array, int arrayIndex);

		abstract public void Set(int baseIndex, int index, T value);

		abstract public int Add(int baseIndex, T value);

		abstract public void Insert(int baseIndex, int index, T value);	

		public sealed override int IndexOf(T[] item)
		{
			throw new NotSupportedException();
		}

		public int GetCount(int baseIndex)
		{
			int value;
			NResult.Check(getCount(Owner.Handle, baseIndex, out value));
			// Keeps the owner reachable until the native call returns, so it cannot be finalized
			// while its handle is in use.
			GC.KeepAlive(Owner);
			return value;
		}

		public void RemoveAt(int baseIndex, int index)
		{
			if (removeAt == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(removeAt(Owner.Handle, baseIndex, index));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(baseIndex, index, 1);
			Touch();
		}

		public void RemoveRange(int baseIndex, int index, int count)
		{
			if (removeRange != null)
			{
				NResult.Check(removeRange(Owner.Handle, baseIndex, index, count));
				GC.KeepAlive(Owner);
				OnRemoveItemRange(baseIndex, index, count);
				Touch();
				return;
			}
			// Without a native range removal, a range covering the whole list is cleared in one
			// call, and a single item goes through RemoveAt.
			if (index == 0 && count == GetCount(baseIndex))
			{
				Clear(baseIndex);
			}
			else
			{
				if (count == 1)
				{
					RemoveAt(baseIndex, index);
					return;
				}
				if (removeAt == null)
				{
					throw new NotSupportedException();
				}
				// Bounds are checked before the loop, so an out-of-range request is rejected
				// before any item is removed.
				if (index < 0)
				{
					throw new ArgumentOutOfRangeException("index", "index is less than zero");
				}
				if (count < 0)
				{
					throw new ArgumentOutOfRangeException("count", "count is less than zero");
				}
				if (index + count > GetCount(baseIndex))
				{
					throw new ArgumentException("index plus count is greater than GetCount(baseIndex)");
				}
				IntPtr hOwner = Owner.Handle;
				// Removes from the highest index down so earlier positions don't shift; index 2
				// with count 3 removes 4, then 3, then 2.
				for (int i = count - 1; i >= 0; i--)
				{
					NResult.Check(removeAt(hOwner, baseIndex, index + i));
				}
				GC.KeepAlive(Owner);
				OnRemoveItemRange(baseIndex, index, count);
				Touch();
			}
		}

		public void Clear(int baseIndex)
		{
			if (clear == null)
			{
				throw new NotSupportedException();
			}
			// The count is read before clearing so OnRemoveItemRange receives the number of items
			// that were removed.
			int count = GetCount(baseIndex);
			NResult.Check(clear(Owner.Handle, baseIndex));
			GC.KeepAlive(Owner);
			OnRemoveItemRange(baseIndex, 0, count);
			Touch();
		}

		public sealed override int Count
		{
			get
			{
				return baseCollection.Count;
			}
		}
	}
}
