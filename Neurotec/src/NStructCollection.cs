/*
 * Maps a native list of fixed-layout structs onto the collection through delegates that receive
 * the owner's handle. Single items are passed by reference as input-only arguments and read back
 * through an out parameter. CopyTo pins the target array and lets native code write all items into
 * it at once. Changes are checked with NResult.Check and reported through OnSetItem or
 * OnInsertItem. One constructor takes add, set and insert. The other takes only addWithIndex,
 * which leaves set and insert unsupported.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// Provides a base class for a collection of unmanaged structs.
	/// </summary>
	/// <typeparam name="T">Type of a 'list'.</typeparam>
	public abstract class NStructCollection<T> : NSimpleCollection<T>
		where T : struct
	{
		#region Delegates

		#region Delegate definitions

		/// <summary>
		/// The struct is passed by reference and marked [In], so it is input to native code only.
		/// </summary>
		protected delegate int AddDelegate(
			IntPtr handle,
			[In] ref T value);

		protected delegate int AddWithIndexDelegate(
			IntPtr handle,
			[In] ref T value,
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
			[In] ref T value);

		protected delegate int SetDelegate(
			IntPtr handle,
			int index,
			[In] ref T value);

		#endregion

		private GetDelegate get;
		private GetAllDelegate getAll;
		private SetDelegate set;
		private AddDelegate add;
		private AddWithIndexDelegate addWithIndex;
		private InsertDelegate insert;

		#endregion

		protected NStructCollection(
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
		/// Used when the native add reports the new index; set and insert stay null, so SetInternal
		/// and InsertInternal throw NotSupportedException.
		/// </summary>
		protected NStructCollection(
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
			NResult.Check(set(Owner.Handle, index, ref value));
			GC.KeepAlive(Owner);
			OnSetItem(index);
		}

		protected sealed override int AddInternal(T value)
		{
			int index;
			if (add != null)
			{
				// Count is read before the native add, so the new item's index equals the old
				// count; four items give index 4.
				index = Count;
				NResult.Check(add(Owner.Handle, ref value));
			}
			else
			{
				NResult.Check(addWithIndex(Owner.Handle, ref value, out index));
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
			NResult.Check(insert(Owner.Handle, index, ref value));
			GC.KeepAlive(Owner);
			OnInsertItem(index);
		}

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			// Checked before native code writes into the array; arrayIndex 2 with Count 5 requires
			// an array length of at least 7.
			if (arrayIndex + Count > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			// Pinning keeps the garbage collector from moving the array while native code writes
			// into it; the handle is freed in finally even if the call fails.
			System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(array, System.Runtime.InteropServices.GCHandleType.Pinned);
			try
			{
				// The destination is the array start plus arrayIndex times the struct's unmanaged
				// size, computed in long; arrayIndex 2 with 12-byte structs starts 24 bytes in.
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
