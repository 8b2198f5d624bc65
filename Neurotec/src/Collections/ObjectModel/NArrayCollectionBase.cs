using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Represents arrays in array collection list.
	/// </summary>
	/// <typeparam name="T">Arrays type.</typeparam>
	/// <typeparam name="TBase">Base collection type.</typeparam>
	public abstract class NArrayCollectionBase<T, TBase> : NReadOnlyCollectionBase<T[]>
	{
		#region Fields

		/// <summary>
		/// Owns the collection of arrays as a whole. Its Count, Version and Touch stand for this
		/// wrapper's own, so a change made through either wrapper invalidates enumerators of both.
		/// </summary>
		private readonly NCollectionBase<TBase> _baseCollection;

		#endregion

		#region Abstract methods

		/// <summary>
		/// Gets the value at the specified index of the specified array.
		/// </summary>
		protected abstract T GetInternal(int baseIndex, int index);

		/// <summary>
		/// Copies all values of the specified array to an existing array.
		/// </summary>
		protected abstract void GetAllInternal(int baseIndex, System.Array array, int index, int count);

		/// <summary>
		/// Copies all values of the specified array to an existing array of <typeparamref name="T"/>.
		/// </summary>
		protected abstract void GetAllInternal(int baseIndex, T[] array, int arrayIndex, int count);

		/// <summary>
		/// Gets all values of the specified array as a new array.
		/// </summary>
		protected abstract T[] GetAllOutInternal(int baseIndex);

		/// <summary>
		/// Sets the value at the specified index of the specified array.
		/// </summary>
		protected abstract void SetInternal(int baseIndex, int index, T value);

		/// <summary>
		/// Inserts a value at the specified index of the specified array.
		/// </summary>
		protected abstract void InsertInternal(int baseIndex, int index, T value);

		/// <summary>
		/// Appends a value to the specified array.
		/// </summary>
		protected abstract void AddPlainInternal(int baseIndex, T value);

		/// <summary>
		/// Appends a value to the specified array and returns its index.
		/// </summary>
		protected abstract int AddWithOutIndexInternal(int baseIndex, T value);

		/// <summary>
		/// Removes a value from the specified array and returns its former index.
		/// </summary>
		protected abstract int RemoveWithOutIndexInternal(int baseIndex, T value);

		/// <summary>
		/// Gets the number of values in the specified array from native code.
		/// </summary>
		protected abstract int GetCountNative(HNObject handle, int baseIndex, out int value);

		/// <summary>
		/// Gets the capacity of the specified array from native code.
		/// </summary>
		protected abstract int GetCapacityNative(HNObject handle, int baseIndex, out int value);

		/// <summary>
		/// Sets the capacity of the specified array in native code.
		/// </summary>
		protected abstract int SetCapacityNative(HNObject handle, int baseIndex, int value);

		/// <summary>
		/// Removes the value at the specified index of the specified array in native code.
		/// </summary>
		protected abstract int RemoveAtNative(HNObject handle, int baseIndex, int index);

		/// <summary>
		/// Removes a range of values of the specified array in native code.
		/// </summary>
		protected abstract int RemoveRangeNative(HNObject handle, int baseIndex, int index, int count);

		/// <summary>
		/// Removes all values of the specified array in native code.
		/// </summary>
		protected abstract int ClearNative(HNObject handle, int baseIndex);

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NArrayCollectionBase&lt;T, TBase&gt;"/> class, that is empty, has
		/// the default initial capacity, and uses the default equality comparer for the array type. Parent is base class,
		/// given base collection is base collection. Owner of this handle is given owner.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="baseCollection">The base collection.</param>
		/// <exception cref="System.ArgumentNullException">If <paramref name="baseCollection"/> is <c>null</c>.</exception>
		protected NArrayCollectionBase(NObject owner, NCollectionBase<TBase> baseCollection)
			: base(owner)
		{
			// Checked before the field is assigned, because every Count, Version and Touch call
			// dereferences the base collection without a further null check.
			if (baseCollection == null)
				throw new System.ArgumentNullException(nameof(baseCollection));

			_baseCollection = baseCollection;
		}

		#endregion

		/// <summary>
		/// Gets array in a collection at the specified index.
		/// </summary>
		/// <param name="index">A zero-based index of the array to get.</param>
		/// <returns>The array at the specified index.</returns>
		protected sealed override T[] GetInternal(int index)
		{
			// Reads the array at the given collection index by sizing a managed array to that
			// array's current value count and copying into it. A count of zero yields an empty
			// array.
			T[] result = new T[GetCount(index)];
			CopyTo(index, result, 0);
			return result;
		}

		/// <summary>
		/// Gets a value indicating whether this array collection supports obtaining all values at once.
		/// </summary>
		protected virtual bool SupportsGetAll
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this array collection supports obtaining all values at once by allocating a new array.
		/// </summary>
		protected virtual bool SupportsGetAllOut
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this array collection supports getting a new index when adding a value.
		/// </summary>
		protected virtual bool SupportsAddWithOutIndex
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this array collection supports removing value at once.
		/// </summary>
		/// <remarks><see cref="Remove(int,T)"/> may be faster when this property is <c>true</c>.</remarks>
		protected virtual bool SupportsRemoveByValue
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether this array collection supports removing a range of values.
		/// </summary>
		protected virtual bool SupportsRemoveRange
		{
			get { return false; }
		}

		/// <summary>
		/// Updates the version of the base collection so that the current NCollection instance can be invalidated.
		/// </summary>
		protected internal sealed override void Touch()
		{
			_baseCollection.Touch();
		}

		/// <summary>
		/// Gets the version of the base collection so that the change can be detected.
		/// </summary>
		protected internal sealed override int Version
		{
			get { return _baseCollection.Version; }
		}

		#region IList<T> Members

		/// <summary>
		/// Arrays are not searched in the <see cref="NReadOnlyCollectionBase{T}"/>.
		/// </summary>
		/// <param name="item">The arrays to locate in the <see cref="NReadOnlyCollectionBase{T}"/>.</param>
		/// <returns>Always -1.</returns>
		public sealed override int IndexOf(T[] item)
		{
			// Searching for whole arrays is not supported, so callers always get -1. Contains on
			// arrays therefore also reports false.
			return -1;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Gets the number of values in a single array in this collection.
		/// </summary>
		/// <param name="baseIndex">Index of the array.</param>
		/// <returns>The number of values in the array.</returns>
		/// <seealso cref="ToArray(int)"/>
		public int GetCount(int baseIndex)
		{
			int result;
			// When there is no owner, ToHandle is given null. The KeepAlive call below keeps
			// PlainOwner reachable until the native call has returned.
			NResult.Check(GetCountNative(NObject.ToHandle(_owner), baseIndex, out result));
			if (_owner == null)
				System.GC.KeepAlive(PlainOwner);
			return result;
		}

		/// <summary>
		/// Gets the total number of values a single array can contain before resizing is required.
		/// </summary>
		/// <param name="baseIndex">Index of the array.</param>
		/// <returns>The total number of elements the array can contain before resizing is required.</returns>
		/// <seealso cref="Capacity"/>
		public int GetCapacity(int baseIndex)
		{
			int result;
			NResult.Check(GetCapacityNative(NObject.ToHandle(_owner), baseIndex, out result));
			if (_owner == null)
				System.GC.KeepAlive(PlainOwner);
			return result;
		}

		/// <summary>
		/// Sets the total number of values a single array can contain before resizing is required.
		/// </summary>
		/// <param name="baseIndex">Index of the array.</param>
		/// <param name="value">The number of values the array can contain.</param>
		public void SetCapacity(int baseIndex, int value)
		{
			NResult.Check(SetCapacityNative(NObject.ToHandle(_owner), baseIndex, value));
			if (_owner == null)
				System.GC.KeepAlive(PlainOwner);
		}

		/// <summary>
		/// Gets the value in array at the specified index and of the specified array.
		/// </summary>
		/// <param name="baseIndex">The zero-based index of the array in array collection.</param>
		/// <param name="index">The zero-based index of the array in array.</param>
		/// <returns>The array at the specified index.</returns>
		public T Get(int baseIndex, int index)
		{
			return GetInternal(baseIndex, index);
		}

		/// <summary>
		/// Copies the <see cref="NReadOnlyCollectionBase{T}"/> elements to an existing one-dimensional <see cref="System.Array"/>, starting at the
		/// specified array index.
		/// </summary>
		/// <param name="baseIndex">The zero-based index of the array in array collection.</param>
		/// <param name="array">The one-dimensional <see cref="System.Array"/> that is the destination of the elements copied from
		/// <see cref="NArrayCollectionBase&lt;T, TBase&gt;"/> the array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		/// <exception cref="System.ArgumentNullException">If array is null.</exception>
		/// <exception cref="System.RankException">If array is multidimensional.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">If arrayIndex is less than zero.</exception>
		/// <exception cref="System.ArgumentException">
		/// The number of elements in the source
		/// <see cref="NReadOnlyCollectionBase{T}"/> is greater than the available space from
		/// arrayIndex to the end of the destination array.-or-Type Array cannot be cast
		/// automatically to the type of the destination array.
		/// </exception>
		public void CopyTo(int baseIndex, System.Array array, int arrayIndex)
		{
			if (array == null)
				throw new System.ArgumentNullException(nameof(array));
			if (array.Rank != 1)
				throw new System.RankException("array is multidimensional");
			if (arrayIndex < 0)
				throw new System.ArgumentOutOfRangeException(nameof(arrayIndex), "arrayIndex is less than zero");
			int count = GetCount(baseIndex);
			// The count is read once and reused below, so the array should not change size between
			// this check and the copy. For example, index 2 with 3 values needs a destination of
			// length 5 or more.
			if (arrayIndex + count > array.Length)
				throw new System.ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");

			// A managed element-by-element loop is used only when neither bulk path is offered. If
			// either flag is set, the bulk GetAllInternal overload must handle the copy, even when
			// only SupportsGetAllOut is true.
			if (!SupportsGetAll && !SupportsGetAllOut)
			{
				for (int i = 0; i < count; i++)
				{
					array.SetValue(Get(baseIndex, i), arrayIndex + i);
				}
			}
			else
			{
				GetAllInternal(baseIndex, array, arrayIndex, count);
			}
		}

		/// <summary>
		/// Copies the <see cref="NReadOnlyCollectionBase{T}"/> elements to an existing one-dimensional array, starting at the
		/// specified array index.
		/// </summary>
		/// <param name="baseIndex">The zero-based index of the array in array collection.</param>
		/// <param name="array">The one-dimensional array of <typeparamref name="T"/> that is the destination of the elements
		/// copied from <see cref="NArrayCollectionBase&lt;T, TBase&gt;"/> the array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		/// <exception cref="System.ArgumentNullException">If array is null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">If arrayIndex is less than zero.</exception>
		/// <exception cref="System.ArgumentException">
		/// The number of elements in the source
		/// <see cref="NReadOnlyCollectionBase{T}"/> is greater than the available space from
		/// arrayIndex to the end of the destination array.
		/// </exception>
		public void CopyTo(int baseIndex, T[] array, int arrayIndex)
		{
			if (array == null)
				throw new System.ArgumentNullException(nameof(array));
			if (arrayIndex < 0)
				throw new System.ArgumentOutOfRangeException(nameof(arrayIndex), "arrayIndex is less than zero");
			int count = GetCount(baseIndex);
			// This is the same bound as the System.Array overload, with arrayIndex + count
			// compared against array.Length.
			if (arrayIndex + count > array.Length)
				throw new System.ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");

			if (!SupportsGetAll && !SupportsGetAllOut)
			{
				for (int i = 0; i < count; i++)
				{
					array[arrayIndex + i] = Get(baseIndex, i);
				}
			}
			else
			{
				GetAllInternal(baseIndex, array, arrayIndex, count);
			}
		}

		/// <summary>
		/// Copies elements of array from this collection to a new array.
		/// </summary>
		/// <param name="baseIndex">The zero-based index of the array in array collection.</param>
		/// <returns>A new array containing copy of elements of array from this collection.</returns>
		public T[] ToArray(int baseIndex)
		{
			// The bulk-allocating path skips the separate count query. Otherwise the array is
			// sized from GetCount and filled through CopyTo.
			if (SupportsGetAllOut)
			{
				return GetAllOutInternal(baseIndex);
			}
			else
			{
				T[] result = new T[GetCount(baseIndex)];
				CopyTo(baseIndex, result, 0);
				return result;
			}
		}

		/// <summary>
		/// Determines the index of a specific value in the single array in this array collection.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="value">Value to search for.</param>
		/// <returns>The index of value if found in the list of array; otherwise, -1.</returns>
		/// <seealso cref="Remove(int,T)"/>
		public virtual int IndexOf(int baseIndex, T value)
		{
			int count = GetCount(baseIndex);
			for (int i = 0; i < count; i++)
			{
				// object.Equals accepts a null value, so a null T can be found as well. The first
				// match wins.
				if (object.Equals(value, Get(baseIndex, i)))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Determines whether single array contains the specified value.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="value">The value to search for.</param>
		/// <returns><c>true</c> if array contains the specified value; otherwise <c>false</c>.</returns>
		public virtual bool Contains(int baseIndex, T value)
		{
			return IndexOf(baseIndex, value) != -1;
		}

		/// <summary>
		/// Sets the value of single array in this collection at the specified index.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="index">The zero-based index of the value to set.</param>
		/// <param name="value">The value to insert to array.</param>
		/// <seealso cref="Add(int,T)"/>
		/// <seealso cref="Insert(int,int,T)"/>
		public void Set(int baseIndex, int index, T value)
		{
			SetInternal(baseIndex, index, value);
			Touch();
		}

		/// <summary>
		/// Inserts value in the specified single array of value to the end of this collection of values.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="value">
		/// The value to be appended to the end of the single array in this collection. The value can be <c>null</c>.
		/// </param>
		/// <returns>The index of value if successfully added; otherwise -1.</returns>
		/// <remarks>To support value addition when value represents <c>null</c> <see cref="AddPlainInternal"/> should be used.</remarks>
		/// <seealso cref="Insert(int,int,T)"/>
		/// <seealso cref="Set(int,int,T)"/>
		/// <seealso cref="NReadOnlyCollectionBase{T}.Contains"/>
		/// <seealso cref="Remove(int,T)"/>
		public int Add(int baseIndex, T value)
		{
			int result;
			// Without a native index, the new index is taken as the count before appending, since
			// appended values go at the end. For example, a count of 4 yields index 4.
			if (SupportsAddWithOutIndex)
				result = AddWithOutIndexInternal(baseIndex, value);
			else
			{
				result = GetCount(baseIndex);
				AddPlainInternal(baseIndex, value);
			}
			// The version is only bumped when the add reports success. The fallback path always
			// reports the old count, which is never -1.
			if (result != -1)
				Touch();
			return result;
		}

		/// <summary>
		/// Inserts a value into the single array in this collection of arrays at the specified index.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="value">The value to insert. The value can be <c>null</c>.</param>
		/// <remarks>To support value insertion when value represents <c>null</c> <see cref="InsertInternal"/> should be used.</remarks>
		/// <exception cref="System.ArgumentOutOfRangeException">If index is less than zero.</exception>
		/// <exception cref="System.ArgumentException">If index is greater than Count.</exception>
		/// <seealso cref="Add(int,T)"/>
		/// <seealso cref="Set(int,int,T)"/>
		public void Insert(int baseIndex, int index, T value)
		{
			InsertInternal(baseIndex, index, value);
			Touch();
		}

		/// <summary>
		/// Removes the first occurrence of a specific value in the single array in this collection of values.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="value">The value to remove from this collection of arrays.</param>
		/// <returns>The index of value if successfully removed; otherwise -1.</returns>
		/// <seealso cref="Add(int,T)"/>
		public int Remove(int baseIndex, T value)
		{
			int result;
			// Only the native by-value path needs its own Touch. The fallback goes through
			// RemoveAt, which touches on its own.
			if (SupportsRemoveByValue)
			{
				result = RemoveWithOutIndexInternal(baseIndex, value);
				if (result != -1)
				{
					Touch();
				}
			}
			else
			{
				result = IndexOf(baseIndex, value);
				if (result != -1)
				{
					RemoveAt(baseIndex, result);
				}
			}
			return result;
		}

		/// <summary>
		/// Removes the value at the specified index from single array in this collection.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="index">The zero-based index of the value to remove.</param>
		public void RemoveAt(int baseIndex, int index)
		{
			NResult.Check(RemoveAtNative(NObject.ToHandle(_owner), baseIndex, index));
			if (_owner == null)
				System.GC.KeepAlive(PlainOwner);
			Touch();
		}

		/// <summary>
		/// Removes a range of values from single array in value collection.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <param name="index">The starting zero-based index of the range of values to remove.</param>
		/// <param name="count">The number of values to remove.</param>
		public void RemoveRange(int baseIndex, int index, int count)
		{
			if (SupportsRemoveRange)
			{
				NResult.Check(RemoveRangeNative(NObject.ToHandle(_owner), baseIndex, index, count));

				if (_owner == null)
					System.GC.KeepAlive(PlainOwner);
				Touch();
			}
			else
			{
				// A whole-array range becomes Clear and a single value becomes RemoveAt. Because
				// of that, neither case reaches the argument checks below, and both rely on the
				// native side to reject bad indices.
				if (index == 0 && count == GetCount(baseIndex))
				{
					Clear(baseIndex);
				}
				else if (count == 1)
				{
					RemoveAt(baseIndex, index);
				}
				else
				{
					if (index < 0)
						throw new System.ArgumentOutOfRangeException(nameof(index), "index is less than zero");
					if (count < 0)
						throw new System.ArgumentOutOfRangeException(nameof(count), "count is less than zero");
					if (index + count > GetCount(baseIndex))
						throw new System.ArgumentException("index plus count is greater than GetCount(baseIndex)");
					// The handle is taken once for the loop. The KeepAlive after the loop covers
					// every native call made inside it.
					var owner = NObject.ToHandle(_owner);
					// Removes from the highest index downward, so earlier removals do not shift
					// the positions of values still to be removed. For example, index 2 with count
					// 3 removes 4, then 3, then 2.
					for (int i = count - 1; i >= 0; i--)
					{
						NResult.Check(RemoveAtNative(owner, baseIndex, index + i));
					}
					if (_owner == null)
						System.GC.KeepAlive(PlainOwner);
					Touch();
				}
			}
		}

		/// <summary>
		/// Removes all values from single array in value collection.
		/// </summary>
		/// <param name="baseIndex">Index of array of values.</param>
		/// <seealso cref="GetCount"/>
		public void Clear(int baseIndex)
		{
			NResult.Check(ClearNative(NObject.ToHandle(_owner), baseIndex));
			if (_owner == null)
				System.GC.KeepAlive(PlainOwner);
			Touch();
		}


		#endregion

		/// <summary>
		/// Gets the number of arrays in this collection.
		/// </summary>
		public sealed override int Count
		{
			// Counts the arrays, not the values inside them. Use GetCount(baseIndex) for the
			// number of values in one array.
			get { return _baseCollection.Count; }
		}

		#region Public items

		/// <summary>
		/// Gets or sets the value in array at the specified index and of the specified array in this collection.
		/// </summary>
		/// <param name="baseIndex">The zero-based index of the array in array collection.</param>
		/// <param name="index">The zero-based index of the array.</param>
		/// <returns>The value at the specified index.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">If baseIndex or index is less than zero.</exception>
		/// <exception cref="System.ArgumentException">If baseIndex is greater than Count -or- index is greater than GetCount(baseIndex).</exception>
		public T this[int baseIndex, int index]
		{
			get { return Get(baseIndex, index); }
			set { Set(baseIndex, index, value); }
		}

		#endregion
	}
}
