/*
 * Adds reading and writing of value-type items to the array-of-lists base, with each item
 * addressed by a base index and an inner index through native delegates. Get and Set work on
 * single values. CopyTo pins the target array so native code fills it with an inner list in one
 * call. Every change is checked with NResult.Check, reported through OnSetItem or OnInsertItem
 * with both indices, and followed by Touch so the base collection records it. Set, Add and Insert
 * throw NotSupportedException when the delegate they need was not supplied.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// Provides a base class for collection of collections of a value types.
	/// </summary>
	/// <typeparam name="T">Type of 'list'.</typeparam>
	/// <typeparam name="TBase">Type of object which contains a 'list' collection.</typeparam>
	public abstract class NValueArrayCollection<T, TBase> : NArrayCollection<T, TBase>
		where T : struct
	{
		#region Delegates

		#region Delegate definitions
		
		/// <summary>
		/// Values are passed by value, and each call takes the base index that selects the inner
		/// list.
		/// </summary>
		protected delegate int AddDelegate(
			IntPtr handle,
			int baseIndex,
			T value);

		protected delegate int AddWithIndexDelegate(
			IntPtr handle,
			int baseIndex,
			T value,
			out int index);

		protected delegate int GetAllDelegate(
			IntPtr handle,
			int baseIndex,
			IntPtr arValues);

		protected delegate int GetDelegate(
			IntPtr handle,
			int baseIndex,
			int index,
			out T value);

		protected delegate int InsertDelegate(
			IntPtr handle,
			int baseIndex,
			int index,
			T value);

		protected delegate int SetDelegate(
			IntPtr handle,
			int baseIndex,
			int index,
			T value);

		#endregion

		private GetDelegate get;
		private GetAllDelegate getAll;
		private SetDelegate set;
		private AddDelegate add;
		private AddWithIndexDelegate addWithIndex;
		private InsertDelegate insert;
		#endregion

		/// <summary>
		/// Only get, getAll and set are required here; add and insert may be null, which makes Add
		/// or Insert unsupported.
		/// </summary>
		protected NValueArrayCollection(
			NObject owner,
			NCollection<TBase> baseCollection,
			GetCountDelegate getCount,
			GetDelegate get,
			GetAllDelegate getAll,
			SetDelegate set,
			AddDelegate add,
			InsertDelegate insert,
			RemoveAtDelegate removeAt,
			RemoveRangeDelegate removeRange,
			ClearDelegate clear)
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
			this.get = get;
			this.getAll = getAll;
			this.set = set;
			this.add = add;
			this.insert = insert;
		}

		/// <summary>
		/// Here set and insert stay null, and addWithIndex is not checked, so Add throws
		/// NotSupportedException if it is null too.
		/// </summary>
		protected NValueArrayCollection(
			NObject owner,
			NCollection<TBase> baseCollection,
			GetCountDelegate getCount,
			GetDelegate get,
			GetAllDelegate getAll,			
			AddWithIndexDelegate addWithIndex,
			RemoveAtDelegate removeAt,
			RemoveRangeDelegate removeRange,
			ClearDelegate clear)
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
			this.get = get;
			this.getAll = getAll;
			this.addWithIndex = addWithIndex;
		}

		public override T Get(int baseIndex, int index)
		{
			T value;
			NResult.Check(get(Owner.Handle, baseIndex, index, out value));
			GC.KeepAlive(Owner);
			return value;
		}

		public override void CopyTo(int baseIndex, T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			// Bounds come from the inner list at baseIndex; four items copied from arrayIndex 1
			// need an array length of at least 5.
			if (arrayIndex + GetCount(baseIndex) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus GetCount(baseIndex) is greater than length of the array");
			}
			// Pinning keeps the array in place while native code writes into it; the handle is
			// freed in finally even if the call fails.
			System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(array, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				// Native code writes the whole inner list at the pinned address plus arrayIndex
				// times the unmanaged size of T, computed in long.
				NResult.Check(getAll(Owner.Handle, baseIndex, (IntPtr)((long)handle.AddrOfPinnedObject() + (long)arrayIndex * System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)))));
				GC.KeepAlive(Owner);
			}
			finally
			{
				handle.Free();
			}
		}

		public override void Set(int baseIndex, int index, T value)
		{
			if (set == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(set(Owner.Handle, baseIndex, index, value));
			GC.KeepAlive(Owner);
			OnSetItem(baseIndex, index);
			Touch();
		}	

		public override int Add(int baseIndex, T value)
		{
			int index;
			if (add != null)
			{
				// With plain add, the inner count before the call is the new item's index; two
				// items at base index 0 give the new one index 2.
				index = GetCount(baseIndex);
				NResult.Check(add(Owner.Handle, baseIndex, value));
			}
			else if (addWithIndex != null)
			{
				NResult.Check(addWithIndex(Owner.Handle, baseIndex, value, out index));
			}
			else
			{
				throw new NotSupportedException();
			}
			GC.KeepAlive(Owner);
			OnInsertItem(baseIndex, index);
			// The change is recorded on the base collection, whose Version this collection
			// reports.
			Touch();
			return index;
		}

		public override void Insert(int baseIndex, int index, T value)
		{
			if (insert == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(insert(Owner.Handle, baseIndex, index, value));
			GC.KeepAlive(Owner);
			OnInsertItem(baseIndex, index);
			Touch();
		}
	}
}
