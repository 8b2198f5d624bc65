/*
 * Maps a native list of value-type items onto the collection through delegates that take the
 * owner's handle, passing each value by value. Single items are read through an out parameter.
 * CopyTo pins the target array so native code writes all items in one call. Changes are checked
 * with NResult.Check and reported through OnSetItem or OnInsertItem. One constructor takes add,
 * set and insert; the other takes only addWithIndex, after which set and insert are null and their
 * methods throw NotSupportedException.
 */
using System;

namespace Neurotec
{
	/// <summary>
	/// Provides a base class for collections of value types.
	/// </summary>
	/// <typeparam name="T">Type of elements in a collection.</typeparam>
	public abstract class NValueCollection<T> : NSimpleCollection<T>
		where T : struct
	{
		#region Delegates

		#region Delegate definitions

		/// <summary>
		/// Each returns a native result code; unlike the struct collection, values travel by value
		/// rather than by reference.
		/// </summary>
		protected delegate int AddDelegate(
			IntPtr handle,
			T value);

		protected delegate int AddWithIndexDelegate(
			IntPtr handle,
			T value,
			out int index);

		protected delegate int GetAllDelegate(
			IntPtr handle,
			IntPtr arValues);

		protected delegate int GetDelegate(
			IntPtr handle,
			int index,
			out T value);

		protected delegate int InsertDelegate(
			IntPtr handle,
			int index,
			T value);

		protected delegate int SetDelegate(
			IntPtr handle,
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
		/// All of get, getAll, set, add and insert are required; the removal and capacity delegates
		/// go to the base class.
		/// </summary>
		protected NValueCollection(
			NObject owner,
			GetCountDelegate getCount,
			GetCapacityDelegate getCapacity,
			SetCapacityDelegate setCapacity,
			GetDelegate get,
			GetAllDelegate getAll,
			SetDelegate set,
			AddDelegate add,
			InsertDelegate insert,
			RemoveAtDelegate removeAt,
			RemoveRangeDelegate removeRange,
			ClearDelegate clear)
			: base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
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
			if (add == null)
			{
				throw new ArgumentNullException("add");
			}
			if (insert == null)
			{
				throw new ArgumentNullException("insert");
			}
			this.get = get;
			this.getAll = getAll;
			this.set = set;
			this.add = add;
			this.insert = insert;
		}

		/// <summary>
		/// For native lists that report the added item's index; set and insert stay null.
		/// </summary>
		protected NValueCollection(
			NObject owner,
			GetCountDelegate getCount,
			GetCapacityDelegate getCapacity,
			SetCapacityDelegate setCapacity,
			GetDelegate get,
			GetAllDelegate getAll,
			AddWithIndexDelegate addWithIndex,
			RemoveAtDelegate removeAt,
			RemoveRangeDelegate removeRange,
			ClearDelegate clear)
			: base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
		{
			if (get == null)
			{
				throw new ArgumentNullException("get");
			}
			if (getAll == null)
			{
				throw new ArgumentNullException("getAll");
			}			
			if (addWithIndex == null)
			{
				throw new ArgumentNullException("addWithIndex");
			}
			this.get = get;
			this.getAll = getAll;
			this.addWithIndex = addWithIndex;
		}

		protected sealed override T GetInternal(int index)
		{
			T value;
			NResult.Check(get(Owner.Handle, index, out value));
			GC.KeepAlive(Owner);
			return value;
		}

		protected sealed override void SetInternal(int index, T value)
		{
			if (set == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(set(Owner.Handle, index, value));
			GC.KeepAlive(Owner);
			OnSetItem(index);
		}

		protected sealed override int AddInternal(T value)
		{
			int index;
			if (add != null)
			{
				// The count before the call is the new item's index, for example 4 for a list that
				// held four items.
				index = Count;
				NResult.Check(add(Owner.Handle, value));
			}
			else
			{
				NResult.Check(addWithIndex(Owner.Handle, value, out index));
			}
			GC.KeepAlive(Owner);
			OnInsertItem(index);
			return index;
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			if (insert == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(insert(Owner.Handle, index, value));
			GC.KeepAlive(Owner);
			OnInsertItem(index);
		}

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			// Checked before native code writes into the array; arrayIndex 3 with Count 5 needs an
			// array length of at least 8.
			if (arrayIndex + Count > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			// Pinned so the array cannot move while native code writes into it; the handle is
			// freed in finally even when the call fails.
			System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(array, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				// The start address is offset by arrayIndex times the unmanaged size of T,
				// computed in long; arrayIndex 2 with 4-byte items starts 8 bytes in.
				NResult.Check(getAll(Owner.Handle, (IntPtr)((long)handle.AddrOfPinnedObject() + (long)arrayIndex * System.Runtime.InteropServices.Marshal.SizeOf(typeof(T)))));
				GC.KeepAlive(Owner);
			}
			finally
			{
				handle.Free();
			}
		}	
	}
}
