/*
 * Provides a read-only list that implements the generic and non-generic list interfaces on top of
 * two members a subclass supplies: Count and GetInternal. Reads, copies and searches call
 * GetInternal once per index. Each member that would change the list throws NotSupportedException,
 * either directly or by forwarding through an interface cast. A version counter, raised by Touch,
 * lets enumerators detect changes made while they run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NReadOnlyCollectionBase<T> : NObjectPartBase, IList, ICollection, IEnumerable, IList<T>, ICollection<T>, IEnumerable<T>
	{
		/// <summary>
		/// Incremented by Touch; each enumerator compares it with the value it captured at
		/// creation.
		/// </summary>
		private int _version;

		protected abstract T GetInternal(int index);

		protected NReadOnlyCollectionBase(NObject owner)
			: base(owner)
		{

		}

		protected internal virtual void Touch()
		{
			_version++;
		}

		protected internal virtual int Version
		{
			get
			{
				return _version;
			}
		}

		/// <summary>
		/// Count is read once before CopyTo runs, so if the count grows between the two calls,
		/// CopyTo throws ArgumentException.
		/// </summary>
		public virtual T[] ToArray()
		{
			var count = Count;
			var result = new T[count];
			CopyTo(result, 0);
			return result;
		}

		public T this[int index]
		{
			get
			{
				return GetInternal(index);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Captures count and version at creation. A count change made without a Touch goes
		/// undetected, and the enumerator still walks the original count.
		/// </summary>
		[Serializable()]
		private struct Enumerator : IEnumerator, IEnumerator<T>
		{
			private readonly NReadOnlyCollectionBase<T> _collection;
			private int _index;
			private readonly int _count;
			private T _current;
			private readonly int _version;

			public Enumerator(NReadOnlyCollectionBase<T> collection)
			{
				_collection = collection;
				_index = -1;
				_count = collection.Count;
				_current = default(T);
				_version = collection.Version;
			}

			void IDisposable.Dispose()
			{

			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public bool MoveNext()
			{
				if (_collection.Version != _version)
				{
					throw new InvalidOperationException();
				}

				// Once _index reaches _count it stays there, so further calls keep returning
				// false; with 2 items, the calls return true, true, false, false.
				if (_index != _count)
				{
					_index++;
				}

				if (_index != _count)
				{
					_current = _collection[_index];
					return true;
				}

				return false;
			}

			public void Reset()
			{
				if (_collection.Version != _version)
				{
					throw new InvalidOperationException();
				}

				_index = -1;
			}

			public T Current
			{
				get
				{
					// There is no current item before the first MoveNext (index -1) or after the
					// end (index equal to _count).
					if (_index == -1 || _index == _count)
					{
						throw new InvalidOperationException();
					}

					return _current;
				}
			}
		}

		/// <summary>
		/// Validates the arguments the way Array.CopyTo does, then sets items one at a time through
		/// GetInternal; for example, index 2 with Count 3 needs an array of length at least 5.
		/// </summary>
		public virtual void CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (array.Rank != 1)
			{
				throw new RankException("array is multidimensional");
			}

			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}

			var count = Count;
			if (index + count > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than length of the array");
			}

			for (int i = 0; i < count; i++)
			{
				array.SetValue(GetInternal(i), index + i);
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Goes through the ICollection&lt;T&gt; interface, which in this class throws
		/// NotSupportedException. If the add succeeds, Count - 1 is reported as the new item's
		/// index.
		/// </summary>
		int IList.Add(object value)
		{
			((ICollection<T>)this).Add((T)value);
			return Count - 1;
		}

		void IList.Clear()
		{
			((ICollection<T>)this).Clear();
		}

		bool IList.Contains(object value)
		{
			return ((IList)this).IndexOf(value) != -1;
		}

		int IList.IndexOf(object value)
		{
			// Values that are not of type T, null included, give -1 without searching.
			if (!(value is T))
			{
				return -1;
			}
			return IndexOf((T)value);
		}

		void IList.Insert(int index, object value)
		{
			((IList<T>)this).Insert(index, (T)value);
		}

		bool IList.IsFixedSize
		{
			get
			{
				return true;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		void IList.Remove(object value)
		{
			// Values that are not of type T are ignored without error.
			if (!(value is T))
			{
				return;
			}
			((ICollection<T>)this).Remove((T)value);
		}

		void IList.RemoveAt(int index)
		{
			((IList<T>)this).RemoveAt(index);
		}

		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				((IList<T>)this)[index] = (T)value;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new Enumerator(this);
		}

		void ICollection<T>.Add(T item)
		{
			throw new NotSupportedException();
		}

		void ICollection<T>.Clear()
		{
			throw new NotSupportedException();
		}

		public virtual bool Contains(T item)
		{
			return IndexOf(item) != -1;
		}

		public virtual void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}

			var count = Count;
			if (arrayIndex + count > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}

			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = GetInternal(i);
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Removing by value means IndexOf followed by RemoveAt through IList&lt;T&gt;, which
		/// throws NotSupportedException in this class. A missing item returns false without
		/// reaching RemoveAt.
		/// </summary>
		bool ICollection<T>.Remove(T item)
		{
			var index = IndexOf(item);
			if (index == -1)
			{
				return false;
			}
			((IList<T>)this).RemoveAt(index);
			return true;
		}

		public virtual int IndexOf(T item)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				// The static object.Equals handles null on either side, so a null item matches the
				// first null element.
				if (Equals(item, GetInternal(i)))
				{
					return i;
				}
			}
			return -1;
		}

		void IList<T>.Insert(int index, T item)
		{
			throw new NotSupportedException();
		}

		void IList<T>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		T IList<T>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public abstract int Count
		{
			get;
		}
	}
}
