/*
 * Serves as the shared base for list-like collections. Public mutators call an abstract Internal
 * hook and then Touch, which bumps a version counter. The enumerator records Count and Version
 * when it is created and throws InvalidOperationException from MoveNext or Reset once the version
 * has moved. The non-generic IList and ICollection members cast to T and route to the generic
 * members, so subclasses supply only the Internal hooks and Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NCollection<T> : MarshalByRefObject, IList, IList<T>
	{
		/// <summary>
		/// Touch increments this counter and Version reads it. Subclasses may redirect both to
		/// another collection.
		/// </summary>
		private int version;

		/// <summary>
		/// Exactly one of plainOwner and owner is set, depending on which constructor ran; the
		/// other stays null.
		/// </summary>
		protected readonly object plainOwner;
		protected readonly INObject owner;

		protected NCollection(object owner)
		{
			this.plainOwner = owner;
		}

		protected NCollection(INObject owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Touch runs only when AddInternal reports an index, so an add that returns -1 leaves
		/// enumerators valid.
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

		public int Remove(T item)
		{
			int index = RemoveInternal(item);
			if (index != -1)
			{
				Touch();
			}
			return index;
		}

		protected virtual int RemoveInternal(T value)
		{
			int index = IndexOf(value);
			if (index != -1)
			{
				RemoveAtInternal(index);
			}
			return index;
		}

		/// <summary>
		/// Unlike Add and Remove, this always touches, even when count is zero.
		/// </summary>
		public void RemoveRange(int index, int count)
		{
			RemoveRangeInternal(index, count);
			Touch();
		}

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region ICollection Members

		/// <summary>
		/// Reads through GetInternal rather than the indexer, so an indexer override is bypassed.
		/// Count 3 at index 5 needs an array length of at least 8.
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
			int count = this.Count;
			if ((index + count) > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than length of the array");
			}
			for (int i = 0; i < count; i++)
			{
				array.SetValue(this.GetInternal(i), index + i);
			}
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		#endregion

		#region IList Members

		/// <summary>
		/// Casts directly, so a value of another type throws InvalidCastException.
		/// </summary>
		int System.Collections.IList.Add(object value)
		{
			return Add((T)value);
		}

		bool System.Collections.IList.Contains(object value)
		{
			return (((IList)this).IndexOf(value) != -1);
		}

		/// <summary>
		/// A value that is not a T, including null, gives -1 without a search, because null is
		/// never an instance of T.
		/// </summary>
		int System.Collections.IList.IndexOf(object value)
		{
			if (!(value is T))
			{
				return -1;
			}
			return IndexOf((T)value);
		}

		void System.Collections.IList.Insert(int index, object value)
		{
			Insert(index, (T)value);
		}

		bool System.Collections.IList.IsFixedSize
		{
			get { return this.IsFixedSize; }
		}

		bool System.Collections.IList.IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Values that are not a T are ignored without a search, as in IList.IndexOf.
		/// </summary>
		void System.Collections.IList.Remove(object value)
		{
			if (!(value is T))
			{
				return;
			}
			Remove((T)value);
		}

		object System.Collections.IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = (T)value; }
		}

		#endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return new Enumerator(this);
		}

		#endregion

		#region ICollection<T> Members

		void ICollection<T>.Add(T item)
		{
			Add(item);
		}

		public void Clear()
		{
			this.ClearInternal();
			this.Touch();
		}

		public bool Contains(T item)
		{
			return (this.IndexOf(item) != -1);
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
			if ((arrayIndex + count) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = this.GetInternal(i);
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}

		bool ICollection<T>.Remove(T item)
		{
			return (Remove(item) != -1);
		}

		#endregion

		#region IList<T> Members

		/// <summary>
		/// Linear search using object.Equals over GetInternal; subclasses may override it with a
		/// faster lookup.
		/// </summary>
		public virtual int IndexOf(T item)
		{
			int count = this.Count;
			for (int i = 0; i < count; i++)
			{
				if (object.Equals(item, this.GetInternal(i)))
				{
					return i;
				}
			}
			return -1;
		}

		public void Insert(int index, T item)
		{
			this.InsertInternal(index, item);
			this.Touch();
		}

		public void RemoveAt(int index)
		{
			this.RemoveAtInternal(index);
			this.Touch();
		}

		public virtual T this[int index]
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

		#endregion

		protected abstract T GetInternal(int index);
		protected abstract int AddInternal(T value);
		protected abstract void InsertInternal(int index, T value);
		protected abstract void SetInternal(int index, T value);
		protected abstract void RemoveAtInternal(int index);
		protected abstract void RemoveRangeInternal(int index, int count);
		protected abstract void ClearInternal();

		protected internal virtual void Touch()
		{
			this.version = this.version + 1;
		}

		protected virtual bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		protected internal virtual int Version
		{
			get
			{
				return this.version;
			}
		}

		public abstract int Count { get; }

		/// <summary>
		/// This struct snapshots Count and Version at creation. GetEnumerator returns it boxed as
		/// IEnumerator&lt;T&gt;.
		/// </summary>
		[Serializable]
		private struct Enumerator : IEnumerator<T>
		{
			private NCollection<T> collection;
			private int index;
			private int count;
			private T current;
			private int version;

			public Enumerator(NCollection<T> collection)
			{
				this.collection = collection;
				this.index = -1;
				this.count = collection.Count;
				this.current = default(T);
				this.version = collection.Version;
			}

			#region IDisposable Members

			void IDisposable.Dispose()
			{
			}

			#endregion

			#region IEnumerator Members

			object IEnumerator.Current
			{
				get { return this.Current; }
			}

			public bool MoveNext()
			{
				// Any Touch since creation makes every later step throw, even when the change lies
				// behind the current position.
				if (this.collection.Version != this.version)
				{
					throw new InvalidOperationException();
				}
				// The index stops at count, so calling again after the end keeps returning false.
				if (this.index != this.count)
				{
					this.index++;
				}
				if (this.index != this.count)
				{
					// Reads through the public indexer, so indexer overrides apply during
					// enumeration.
					this.current = this.collection[this.index];
					return true;
				}
				return false;
			}

			/// <summary>
			/// Only the position rewinds, and count keeps the value taken at creation.
			/// </summary>
			public void Reset()
			{
				if (this.collection.Version != this.version)
				{
					throw new InvalidOperationException();
				}
				this.index = -1;
			}

			#endregion

			#region IEnumerator<T> Members

			public T Current
			{
				get
				{
					// Valid only after a successful MoveNext: -1 means before the first element
					// and count means past the last.
					if ((this.index == -1) || (this.index == this.count))
					{
						throw new InvalidOperationException();
					}
					return this.current;
				}
			}

			#endregion
		}
	}
}
