/*
 * Wraps a native collection that holds several arrays: a base index selects one array, and an item
 * index selects an entry within it. Each managed item is converted to a temporary NValue, each
 * Object[] to an ObjectArray of handles, and each System.Array to one NArray, and these
 * temporaries are disposed once the native call returns. Results come back the other way, through
 * ToArray, NArray.ToArray or NValue.ToObject. Through the IList<object[]> and IList interfaces the
 * class looks like a read-only list with one object[] per base array, where Count is the number of
 * base arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public sealed class NArrayCollection : NObjectPart, IList<object[]>, IList
	{
		[DllImport("NCore")]
		private static extern int NArrayCollectionTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NArrayCollectionIsReadOnly(HNObject hArrayCollection, out Boolean value);
		[DllImport("NCore")]
		private static extern int NArrayCollectionGetBaseCount(HNObject hArrayCollection, out Int32 value);
		[DllImport("NCore")]
		private static extern int NArrayCollectionGetCount(HNObject hArrayCollection, int baseIndex, out Int32 value);

		[DllImport("NCore")]
		private static extern int NArrayCollectionGetN(HNObject hArrayCollection, int baseIndex, int index, out HNObject hValue);
		[DllImport("NCore")]
		private static extern int NArrayCollectionToArrayN(HNObject hArrayCollection, int baseIndex, out IntPtr arhValues, out int valueCount);
		[DllImport("NCore")]
		private static extern int NArrayCollectionToItemArray(HNObject hArrayCollection, int baseIndex, out HNObject hValues);

		[DllImport("NCore")]
		private static extern int NArrayCollectionSetN(HNObject hArrayCollection, int baseIndex, int index, HNObject hValue);

		[DllImport("NCore")]
		private static extern int NArrayCollectionAddN(HNObject hArrayCollection, int baseIndex, HNObject hValue, out int index);
		[DllImport("NCore")]
		private static extern int NArrayCollectionAddRangeN(HNObject hArrayCollection, int baseIndex, IntPtr arhValues, int valueCount, out int index);
		[DllImport("NCore")]
		private static extern int NArrayCollectionAddItemRange(HNObject hArrayCollection, int baseIndex, HNObject hValues, out int index);
		[DllImport("NCore")]
		private static extern int NArrayCollectionInsertN(HNObject hArrayCollection, int baseIndex, int index, HNObject hValue);
		[DllImport("NCore")]
		private static extern int NArrayCollectionInsertRangeN(HNObject hArrayCollection, int baseIndex, int index, IntPtr arhValues, int valueCount);
		[DllImport("NCore")]
		private static extern int NArrayCollectionInsertItemRange(HNObject hArrayCollection, int baseIndex, int index, HNObject hValues);
		[DllImport("NCore")]
		private static extern int NArrayCollectionRemoveN(HNObject hArrayCollection, int baseIndex, HNObject hValue, out int index);
		[DllImport("NCore")]
		private static extern int NArrayCollectionRemoveAt(HNObject hArrayCollection, int baseIndex, int index);
		[DllImport("NCore")]
		private static extern int NArrayCollectionRemoveRange(HNObject hArrayCollection, int baseIndex, int startIndex, int count);
		[DllImport("NCore")]
		private static extern int NArrayCollectionClear(HNObject hArrayCollection, int baseIndex);

		[DllImport("NCore")]
		private static extern int NArrayCollectionIndexOfN(HNObject hArrayCollection, int baseIndex, HNObject hValue, out Int32 result);
		[DllImport("NCore")]
		private static extern int NArrayCollectionContainsN(HNObject hArrayCollection, int baseIndex, HNObject hValue, out Boolean result);

		/// <summary>
		/// Registers the native type with NTypeMap, so handles of this type are wrapped by the
		/// private handle constructor.
		/// </summary>
		static NArrayCollection()
		{
			NTypeMap.Add(NArrayCollectionTypeOf, typeof(NArrayCollection), (h) => new NArrayCollection(h));
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NArrayCollectionTypeOf, true); }
		}

		private void Touch()
		{
		}

		private NArrayCollection(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Counts the items of the single array at baseIndex, whereas Count counts the base arrays
		/// themselves.
		/// </summary>
		public Int32 GetCount(int baseIndex)
		{
			int value;
			NResult.Check(NArrayCollectionGetCount(SafeHandle, baseIndex, out value));
			return value;
		}

		public Int32 IndexOf(int baseIndex, Object item)
		{
			// The item lives as an NValue only for the duration of the search; the index the
			// native side returns is passed back unchanged.
			using (NValue value = NValue.FromObject(item))
			{
				int index;
				NResult.Check(NArrayCollectionIndexOfN(SafeHandle, baseIndex, NObject.ToHandle(value), out index));
				return index;
			}
		}

		public void Insert(int baseIndex, Int32 index, Object item)
		{
			using (NValue value = NValue.FromObject(item))
			{
				NResult.Check(NArrayCollectionInsertN(SafeHandle, baseIndex, index, NObject.ToHandle(value)));
				Touch();
			}
		}

		public void InsertRange(int baseIndex, Int32 index, Object[] items)
		{
			// Every element is marshalled into one pointer-and-length array of handles for a
			// single native call.
			using (ObjectArray values = new ObjectArray(items))
			{
				NResult.Check(NArrayCollectionInsertRangeN(SafeHandle, baseIndex, index, values.Ptr, values.Length));
				Touch();
			}
		}

		public void InsertRange(int baseIndex, Int32 index, Array items)
		{
			// The whole managed array is converted to one NArray and sent as a single handle,
			// unlike the Object[] overload.
			using (NArray values = NArray.FromArray(items))
			{
				NResult.Check(NArrayCollectionInsertItemRange(SafeHandle, baseIndex, index, NObject.ToHandle(values)));
				Touch();
			}
		}

		public void RemoveAt(int baseIndex, Int32 index)
		{
			NResult.Check(NArrayCollectionRemoveAt(SafeHandle, baseIndex, index));
			Touch();
		}

		public void RemoveRange(int baseIndex, Int32 startIndex, Int32 count)
		{
			NResult.Check(NArrayCollectionRemoveRange(SafeHandle, baseIndex, startIndex, count));
			Touch();
		}

		public Int32 Add(int baseIndex, Object item)
		{
			using (NValue value = NValue.FromObject(item))
			{
				int index;
				NResult.Check(NArrayCollectionAddN(SafeHandle, baseIndex, NObject.ToHandle(value), out index));
				// The native side may report -1 instead of an index, and that value is returned to
				// the caller as it stands.
				if (index != -1)
				{
					Touch();
				}
				return index;
			}
		}

		public Int32 AddRange(int baseIndex, Object[] items)
		{
			using (ObjectArray values = new ObjectArray(items))
			{
				int index;
				NResult.Check(NArrayCollectionAddRangeN(SafeHandle, baseIndex, values.Ptr, values.Length, out index));
				if (index != -1)
				{
					Touch();
				}
				return index;
			}
		}

		public Int32 AddRange(int baseIndex, Array items)
		{
			using (NArray values = NArray.FromArray(items))
			{
				int index;
				NResult.Check(NArrayCollectionAddItemRange(SafeHandle, baseIndex, NObject.ToHandle(values), out index));
				if (index != -1)
				{
					Touch();
				}
				return index;
			}
		}

		public void Clear(int baseIndex)
		{
			NResult.Check(NArrayCollectionClear(SafeHandle, baseIndex));
			Touch();
		}

		public Boolean Contains(int baseIndex, Object item)
		{
			using (NValue value = NValue.FromObject(item))
			{
				bool result;
				NResult.Check(NArrayCollectionContainsN(SafeHandle, baseIndex, NObject.ToHandle(value), out result));
				return result;
			}
		}

		public void CopyTo(int baseIndex, Object[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}
			// Takes a snapshot of the base array first, because the range check needs its length.
			Object[] internalArray = ToArray(baseIndex);
			// The checked addition throws OverflowException instead of wrapping. For example,
			// arrayIndex 3 with 5 items and an array of length 7 gives 8 > 7, which throws before
			// anything is copied.
			if (checked(arrayIndex + internalArray.Length) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than array length");
			}
			for (int i = 0; i < internalArray.Length; i++)
			{
				array[arrayIndex + i] = internalArray[i];
			}
		}

		public void CopyTo(int baseIndex, System.Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}
			// Uses the typed item array rather than objects, and writes through SetValue so that
			// any array element type can receive the items.
			System.Array internalArray = ToItemArray(baseIndex);
			if (checked(index + internalArray.Length) > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than array length");
			}
			for (int i = 0; i < internalArray.Length; i++)
			{
				array.SetValue(internalArray.GetValue(i), index + i);
			}
		}

		public Int32 Remove(int baseIndex, Object item)
		{
			using (NValue value = NValue.FromObject(item))
			{
				int index;
				NResult.Check(NArrayCollectionRemoveN(SafeHandle, baseIndex, NObject.ToHandle(value), out index));
				if (index != -1)
				{
					Touch();
				}
				return index;
			}
		}

		public object[] ToArray(int baseIndex)
		{
			IntPtr ptr;
			int valueCount;
			NResult.Check(NArrayCollectionToArrayN(SafeHandle, baseIndex, out ptr, out valueCount));
			try
			{
				// Clearing ptr and valueCount hands the native handle array to the wrapper, so the
				// catch below unrefs it only if the hand-off never happened.
				using (var values = new ObjectArray(ptr, valueCount))
				{
					ptr = IntPtr.Zero;
					valueCount = 0;
					return values.ToArray();
				}
			}
			catch
			{
				// Releases the references and rethrows, so the caller still sees the original
				// exception.
				UnrefArray(ptr, valueCount);
				throw;
			}
		}

		public System.Array ToItemArray(int baseIndex)
		{
			HNObject handle;
			NResult.Check(NArrayCollectionToItemArray(SafeHandle, baseIndex, out handle));
			try
			{
				using (NArray value = NObject.FromHandle<NArray>(handle))
				{
					// Nulling the handle marks the NArray as its owner, so the catch will not
					// dispose it a second time.
					handle = null;
					return NArray.ToArray(value);
				}
			}
			catch
			{
				if (handle != null)
				{
					handle.Dispose();
				}
				throw;
			}
		}

		public void CopyTo(Object[][] array, Int32 index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "arrayIndex is less than zero");
			}
			// Count is read once; each element then costs one native ToArray call through this[i].
			int count = Count;
			if (checked(index + count) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than array length");
			}
			for (int i = 0; i < count; i++)
			{
				array[index + i] = this[i];
			}
		}

		public void CopyTo(System.Array array, Int32 index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}
			int count = Count;
			if (checked(index + count) > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than array length");
			}
			for (int i = 0; i < count; i++)
			{
				array.SetValue(this[i], index + i);
			}
		}

		#region IList<object[]> Members

		int IList<Object[]>.IndexOf(Object[] item)
		{
			return -1;
		}

		void IList<Object[]>.Insert(int index, Object[] item)
		{
			throw new NotSupportedException();
		}

		void IList<Object[]>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		Object[] IList<Object[]>.this[int index]
		{
			get
			{
				// Returns a fresh copy of the base array, so changes to it are not written back.
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		#endregion

		#region IList Members

		bool IList.Contains(object value)
		{
			return false;
		}

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Clear()
		{
			throw new NotSupportedException();
		}

		int IList.IndexOf(object value)
		{
			return -1;
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		void IList.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		bool IList.IsReadOnly
		{
			get { return true; }
		}

		bool IList.IsFixedSize
		{
			get { return true; }
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		object IList.this[int index]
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

		#endregion

		#region ICollection<Object[]> Members

		void ICollection<Object[]>.Clear()
		{
			throw new NotSupportedException();
		}

		bool ICollection<Object[]>.Contains(Object[] item)
		{
			throw new NotSupportedException();
		}

		void ICollection<Object[]>.Add(Object[] item)
		{
			throw new NotSupportedException();
		}

		bool ICollection<Object[]>.Remove(Object[] item)
		{
			throw new NotSupportedException();
		}

		bool ICollection<Object[]>.IsReadOnly
		{
			get { return true; }
		}

		#endregion

		#region ICollection Members

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			// The instance itself is the sync root; no locking happens inside the class.
			get { return this; }
		}

		#endregion

		#region IEnumerable<Object[]> Members

		public IEnumerator<object[]> GetEnumerator()
		{
			return new Enumerator(this);
		}

		public Boolean IsReadOnly
		{
			get
			{
				// This getter asks the native side, while the explicit IList and ICollection
				// IsReadOnly members return a fixed value.
				bool value;
				NResult.Check(NArrayCollectionIsReadOnly(SafeHandle, out value));
				return value;
			}
		}

		public Int32 Count
		{
			get
			{
				int count;
				NResult.Check(NArrayCollectionGetBaseCount(SafeHandle, out count));
				return count;
			}
		}

		public Object this[int baseIndex, Int32 index]
		{
			get
			{
				HNObject handle;
				// The native get hands back a handle that this method must take ownership of or
				// dispose.
				NResult.Check(NArrayCollectionGetN(SafeHandle, baseIndex, index, out handle));
				try
				{
					using (NValue value = NObject.FromHandle<NValue>(handle))
					{
						// After FromHandle the NValue owns the handle, so the field is nulled to
						// keep the catch from disposing it twice.
						handle = null;
						return NValue.ToObject(value);
					}
				}
				catch
				{
					if (handle != null)
					{
						handle.Dispose();
					}
					throw;
				}
			}
			set
			{
				// The new value exists as a native NValue only until the set call returns.
				using (NValue input = NValue.FromObject(value))
				{
					NResult.Check(NArrayCollectionSetN(SafeHandle, baseIndex, index, NObject.ToHandle(input)));
					Touch();
				}
			}
		}

		public System.Object[] this[int baseIndex]
		{
			get
			{
				// Each access makes a new native ToArray call and returns a new array.
				return ToArray(baseIndex);
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Nested type: Enumerator

		/// <summary>
		/// Walks the base arrays by index, using a count taken when the enumerator was created, and
		/// caches each element as it moves.
		/// </summary>
		[Serializable]
		private struct Enumerator : IEnumerator<object[]>
		{
			private readonly NArrayCollection _collection;
			private Int32 _index;
			private Object[] _current;
			private readonly Int32 _count;

			public Enumerator(NArrayCollection collection)
			{
				_collection = collection;
				_index = -1;
				// The count is fixed here, so base arrays added later are not visited and Reset
				// does not refresh it.
				_count = collection.Count;
				_current = null;
			}

			void IDisposable.Dispose()
			{
			}

			public Boolean MoveNext()
			{
				// Once _index reaches _count it stays there. For example, with a count of 2 the
				// calls go -1→0 true, →1 true, →2 false, and every later call returns false.
				if (_index != _count)
				{
					_index++;
				}
				if (_index != _count)
				{
					// Fetches the element once per step, so repeated reads of Current do not call
					// into native code again.
					_current = _collection[_index];
					return true;
				}
				return false;
			}

			Object System.Collections.IEnumerator.Current
			{
				get { return Current; }
			}

			public void Reset()
			{
				_index = -1;
			}

			public Object[] Current
			{
				get
				{
					// Current is only valid between a successful MoveNext and the end, so reading
					// it before the first step or after the last one throws.
					if (_index == -1 || _index == _count)
					{
						throw new InvalidOperationException();
					}
					return _current;
				}
			}
		}

		#endregion
	}
}
