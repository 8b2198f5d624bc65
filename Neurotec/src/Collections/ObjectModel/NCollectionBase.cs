using System;
using System.Collections;
using System.Collections.Generic;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Writable twin of NReadOnlyCollectionBase: subclasses supply the *Internal primitives and
	/// this class bumps the version after each change, so open enumerators fail on their next step.
	/// It lists the collection interfaces again so that they map to the writable members here
	/// instead of the read-only ones of the base.
	/// </summary>
	public abstract class NCollectionBase<T> : NReadOnlyCollectionBase<T>, IList<T>, ICollection<T>, IList
	{
		protected NCollectionBase(NObject owner)
			: base(owner)
		{
		}

		protected abstract int AddInternal(T value);

		protected virtual int RemoveInternal(T value)
		{
			int index = IndexOf(value);
			if (index != -1)
			{
				RemoveAtInternal(index);
			}
			return index;
		}

		protected abstract void InsertInternal(int index, T value);

		protected abstract void SetInternal(int index, T value);

		protected abstract void RemoveAtInternal(int index);

		protected abstract void RemoveRangeInternal(int index, int count);

		protected abstract void ClearInternal();

		/// <summary>
		/// Returns the index of the added item; -1 means nothing was added and leaves the version
		/// unchanged.
		/// </summary>
		public int Add(T item)
		{
			int index = AddInternal(item);
			if (index != -1)
			{
				Touch();
			}
			return index;
		}

		public void Insert(int index, T item)
		{
			InsertInternal(index, item);
			Touch();
		}

		/// <summary>
		/// Returns the former index of the removed item, or -1 when it was not in the collection.
		/// </summary>
		public int Remove(T item)
		{
			int index = RemoveInternal(item);
			if (index != -1)
			{
				Touch();
			}
			return index;
		}

		public void RemoveAt(int index)
		{
			RemoveAtInternal(index);
			Touch();
		}

		public void RemoveRange(int index, int count)
		{
			RemoveRangeInternal(index, count);
			Touch();
		}

		public void Clear()
		{
			ClearInternal();
			Touch();
		}

		public new T this[int index]
		{
			get
			{
				return GetInternal(index);
			}
			set
			{
				SetInternal(index, value);
				Touch();
			}
		}

		void ICollection<T>.Add(T item)
		{
			Add(item);
		}

		bool ICollection<T>.Remove(T item)
		{
			return Remove(item) != -1;
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsFixedSize
		{
			get { return IsFixedSize; }
		}

		protected virtual bool IsFixedSize
		{
			get { return false; }
		}
	}
}
