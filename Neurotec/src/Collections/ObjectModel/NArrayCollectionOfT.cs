/*
 * Exposes a native object's per-item arrays as a read-only collection of T[] that runs parallel to
 * a base collection, where entry i is the array attached to base item i. Count and Version come
 * from the base collection and Touch is forwarded to it, so item changes and array changes share
 * one version counter. Each native operation is a delegate taking the owner's handle and a base
 * index, and its result code goes to NResult.Check. Element access, adding and inserting are left
 * to subclasses through Get, Set, Add and Insert.
 */
using System;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NArrayCollection<T, TBase> : NReadOnlyCollection<T[]>
	{
		private readonly INObject owner;
		private readonly NCollection<TBase> baseCollection;
		private readonly GetCountWithHandle getCountWithHandle;
		private readonly GetCapacityWithHandle getCapacityWithHandle;
		private readonly SetCapacityWithHandle setCapacityWithHandle;
		private readonly RemoveAtWithHandle removeAtWithHandle;
		private readonly RemoveRangeWithHandle removeRangeWithHandle;
		private readonly ClearWithHandle clearWithHandle;

		/// <summary>
		/// Only owner, baseCollection and getCount are required. Any other delegate may be null,
		/// and the operation that needs it then throws NotSupportedException; RemoveRange can still
		/// fall back on removeAt or clear.
		/// </summary>
		protected NArrayCollection(INObject owner, NCollection<TBase> baseCollection,
			GetCountWithHandle getCount, GetCapacityWithHandle getCapacity, SetCapacityWithHandle setCapacity,
			RemoveAtWithHandle removeAt, RemoveRangeWithHandle removeRange, ClearWithHandle clear)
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
			if (getCount == null)
			{
				throw new ArgumentNullException("getCount");
			}

			this.owner = owner;
			this.baseCollection = baseCollection;
			this.getCountWithHandle = getCount;
			this.getCapacityWithHandle = getCapacity;
			this.setCapacityWithHandle = setCapacity;
			this.removeAtWithHandle = removeAt;
			this.removeRangeWithHandle = removeRange;
			this.clearWithHandle = clear;
		}

		/// <summary>
		/// Builds a new array on every call from the current native count, filled element by
		/// element through Get. Writing into the returned array does not change the stored data,
		/// and a count of zero gives an empty array.
		/// </summary>
		protected sealed override T[] GetInternal(int index)
		{
			int count = GetCount(index);
			T[] value = new T[count];
			CopyTo(index, value, 0);
			return value;
		}

		public int GetCount(int baseIndex)
		{
			int value;
			NResult.Check(this.getCountWithHandle(owner.SafeHandle, baseIndex, out value));
			return value;
		}

		protected internal override void Touch()
		{
			this.baseCollection.Touch();
		}

		public sealed override int Count { get { return baseCollection.Count; } }

		protected internal override int Version { get { return baseCollection.Version; } }

		public int GetCapacity(int baseIndex)
		{
			if (getCapacityWithHandle == null)
			{
				throw new NotSupportedException();
			}

			int value;
			NResult.Check(this.getCapacityWithHandle(owner.SafeHandle, baseIndex, out value));
			return value;
		}

		public void SetCapacity(int baseIndex, int value)
		{
			if (setCapacityWithHandle == null)
			{
				throw new NotSupportedException();
			}

			NResult.Check(this.setCapacityWithHandle(owner.SafeHandle, baseIndex, value));
		}

		/// <summary>
		/// Checks the target before reading any element, using the current native count: count 4 at
		/// arrayIndex 2 needs a length of at least 6. SetValue throws if the array's element type
		/// cannot hold a T.
		/// </summary>
		public virtual void CopyTo(int baseIndex, Array array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (array.Rank != 1)
			{
				throw new RankException("array is multidimensional");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			int count = GetCount(baseIndex);
			if ((arrayIndex + count) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");
			}
			for (int i = 0; i < count; i++)
			{
				array.SetValue(Get(baseIndex, i), arrayIndex + i);
			}
		}

		public virtual void CopyTo(int baseIndex, T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			int count = GetCount(baseIndex);
			if ((arrayIndex + count) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");
			}
			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = Get(baseIndex, i);
			}
		}

		public sealed override int IndexOf(T[] item)
		{
			return -1;
		}

		/// <summary>
		/// Linear scan with object.Equals, one Get call per element; returns the first matching
		/// position or -1.
		/// </summary>
		public virtual int IndexOf(int baseIndex, T value)
		{
			int count = GetCount(baseIndex);
			for (int i = 0; i < count; i++)
			{
				if (object.Equals(value, Get(baseIndex, i)))
				{
					return i;
				}
			}
			return -1;
		}

		public bool Contains(int baseIndex, T value)
		{
			return (IndexOf(baseIndex, value) != -1);
		}

		public abstract T Get(int baseIndex, int index);

		public abstract void Set(int baseIndex, int index, T value);

		public abstract int Add(int baseIndex, T value);

		public abstract void Insert(int baseIndex, int index, T value);

		/// <summary>
		/// Removes only the first match and returns its former index; -1 means nothing was removed.
		/// </summary>
		public virtual int Remove(int baseIndex, T value)
		{
			int index = IndexOf(baseIndex, value);
			if (index != -1)
			{
				RemoveAt(baseIndex, index);
			}
			return index;
		}

		/// <summary>
		/// Touch bumps the shared version after the native removal, so open enumerators of the base
		/// collection fail on their next step.
		/// </summary>
		public void RemoveAt(int baseIndex, int index)
		{
			if (removeAtWithHandle == null)
			{
				throw new NotSupportedException();
			}

			NResult.Check(this.removeAtWithHandle(owner.SafeHandle, baseIndex, index));
			Touch();
		}

		/// <summary>
		/// A native range delegate removes the whole range in one call. Otherwise a range covering
		/// the whole array becomes Clear, a single element becomes RemoveAt, and any other range is
		/// removed element by element through removeAt.
		/// </summary>
		public void RemoveRange(int baseIndex, int index, int count)
		{
			if (removeRangeWithHandle != null)
			{
				NResult.Check(this.removeRangeWithHandle(this.owner.SafeHandle, baseIndex, index, count));
				this.Touch();
			}
			else
			{
				if (index == 0 && count == GetCount(baseIndex))
				{
					Clear(baseIndex);
				}
				else if (count == 1)
				{
					RemoveAt(baseIndex, index);
				}
				else if (removeAtWithHandle != null)
				{
					// Bounds are checked only on this path; the other paths leave validation to
					// the native calls.
					if (index < 0)
					{
						throw new ArgumentOutOfRangeException("index", "index is less than zero");
					}
					if (count < 0)
					{
						throw new ArgumentOutOfRangeException("count", "count is less than zero");
					}
					if ((index + count) > GetCount(baseIndex))
					{
						throw new ArgumentException("index plus count is greater than GetCount(baseIndex)"); 
					}
					HNObject handle = owner.SafeHandle;
					// Removes from the highest index down so lower positions do not shift before
					// their turn: index 2, count 3 removes 4, then 3, then 2. Touch runs once
					// after the loop.
					for (int i = count - 1; i >= 0; i--)
					{
						NResult.Check(this.removeAtWithHandle(handle, baseIndex, index + i));
					}
					this.Touch();
				}
				else
				{
					throw new NotSupportedException();
				}
			}
		}

		public void Clear(int baseIndex)
		{
			if (clearWithHandle == null)
			{
				throw new NotSupportedException();
			}

			NResult.Check(this.clearWithHandle(owner.SafeHandle, baseIndex));
			Touch();
		}

		/// <summary>
		/// baseIndex picks the base item and index picks the element inside its array.
		/// </summary>
		public T this[int baseIndex, int index]
		{
			get
			{
				return Get(baseIndex, index);
			}
			set
			{
				Set(baseIndex, index, value);
			}
		}

		/// <summary>
		/// Each native entry point returns an integer result code for NResult.Check; getters report
		/// their value through an out parameter.
		/// </summary>
		protected delegate int GetCountWithHandle(HNObject handle, int baseIndex, out int value);
		protected delegate int GetCapacityWithHandle(HNObject handle, int baseIndex, out int value);
		protected delegate int SetCapacityWithHandle(HNObject handle, int baseIndex, int value);
		protected delegate int RemoveAtWithHandle(HNObject handle, int baseIndex, int index);
		protected delegate int RemoveRangeWithHandle(HNObject handle, int baseIndex, int index, int count);
		protected delegate int ClearWithHandle(HNObject handle, int baseIndex);
	}
}
