using System;
using System.Collections;
using System.Collections.Generic;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Read-only twin of NCollection&lt;T&gt; for lists that a subclass keeps itself: the subclass
	/// supplies GetInternal and Count and calls Touch after each change of its items, so open
	/// enumerators fail on their next step.
	/// </summary>
	public abstract class NReadOnlyCollection<T> : MarshalByRefObject, IList<T>, IList
	{
		private int version;

		protected readonly object plainOwner;

		protected NReadOnlyCollection(object owner)
		{
			this.plainOwner = owner;
		}

		protected abstract T GetInternal(int index);

		public abstract int Count { get; }

		public T this[int index]
		{
			get { return GetInternal(index); }
		}

		protected internal virtual void Touch()
		{
			// Open enumerators compare against this counter and fail once it has changed.
			this.version = this.version + 1;
		}

		protected internal virtual int Version
		{
			get { return this.version; }
		}

		public virtual int IndexOf(T item)
		{
			int count = this.Count;
			for (int i = 0; i < count; i++)
			{
				// object.Equals also matches null items and otherwise uses the item's own Equals.
				if (object.Equals(item, this.GetInternal(i)))
				{
					return i;
				}
			}
			return -1;
		}

		public bool Contains(T item)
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
			int count = this.Count;
			// Throws before any element is written, so the target is never left half filled.
			if ((arrayIndex + count) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = this.GetInternal(i);
			}
		}

		/// <summary>
		/// Count is read once; a Touch during the enumeration makes the next step throw.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			int startVersion = this.Version;
			// Count is read once, so items added after the start are not enumerated unless Touch
			// is called.
			int count = this.Count;
			for (int i = 0; i < count; i++)
			{
				// Checked before each item is yielded, so a Touch during the loop throws on the
				// next step.
				if (this.Version != startVersion)
				{
					throw new InvalidOperationException();
				}
				yield return this.GetInternal(i);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			// The items go through a typed array first, so Array.CopyTo applies its own type and
			// bounds checks to the target.
			T[] items = new T[this.Count];
			CopyTo(items, 0);
			items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			// The collection itself serves as its lock object.
			get { return this; }
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return true; }
		}

		void ICollection<T>.Add(T item)
		{
			throw new NotSupportedException();
		}

		void ICollection<T>.Clear()
		{
			throw new NotSupportedException();
		}

		bool ICollection<T>.Remove(T item)
		{
			throw new NotSupportedException();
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
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Clear()
		{
			throw new NotSupportedException();
		}

		bool IList.Contains(object value)
		{
			// A value that is not a T, and also null, is never found through the non-generic
			// interface.
			return value is T && Contains((T)value);
		}

		int IList.IndexOf(object value)
		{
			return value is T ? IndexOf((T)value) : -1;
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		bool IList.IsFixedSize
		{
			get { return true; }
		}

		bool IList.IsReadOnly
		{
			get { return true; }
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}
	}
}
