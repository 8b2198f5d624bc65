/*
 * Exposes a string list held in native code, reached through delegates that take the owner's
 * handle. Strings go to native code as byte arrays from NCore.GetNativeStringBytes and come back
 * through NCore.GetNativeString. Each change is checked with NResult.Check and reported through
 * OnSetItem or OnInsertItem. One constructor takes add, set and insert. The other takes only
 * addWithIndex, so with that constructor set and insert throw NotSupportedException.
 */
using System;

namespace Neurotec
{
	/// <summary>
	/// Provides a base class for a collection of strings.
	/// </summary>
	public abstract class NStringCollection : NSimpleCollection<string>
	{
		#region Delegates

		#region Delegate definitions

		protected delegate int AddDelegate(
			IntPtr handle,
			byte[] value);

		protected delegate int AddWithIndexDelegate(
			IntPtr handle,
			byte[] value,
			out int index);

		protected delegate int InsertDelegate(
			IntPtr handle,
			int index,
			byte[] value);

		protected delegate int SetDelegate(
			IntPtr handle,
			int index,
			byte[] value);

		#endregion

		/// <summary>
		/// Reads one string by index; both constructors require it.
		/// </summary>
		private NCore.GetNativeStringWithHandleAndIndex get;
		private SetDelegate set;
		private AddDelegate add;
		private AddWithIndexDelegate addWithIndex;
		private InsertDelegate insert;

		#endregion

		protected NStringCollection(
			NObject owner,
			GetCountDelegate getCount,
			GetCapacityDelegate getCapacity,
			SetCapacityDelegate setCapacity,
			NCore.GetNativeStringWithHandleAndIndex get,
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
			this.set = set;
			this.add = add;
			this.insert = insert;
		}

		/// <summary>
		/// For native lists that report the new item's index on add; set and insert stay null, so
		/// SetInternal and InsertInternal throw NotSupportedException.
		/// </summary>
		protected NStringCollection(
			NObject owner,
			GetCountDelegate getCount,
			GetCapacityDelegate getCapacity,
			SetCapacityDelegate setCapacity,
			NCore.GetNativeStringWithHandleAndIndex get,			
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
			if (addWithIndex == null)
			{
				throw new ArgumentNullException("addWithIndex");
			}
			this.get = get;
			this.addWithIndex = addWithIndex;
		}

		protected sealed override string GetInternal(int index)
		{
			return NCore.GetNativeString(get, Owner, index);
		}

		protected sealed override void SetInternal(int index, string value)
		{
			if (set == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(set(Owner.Handle, index, NCore.GetNativeStringBytes(value)));
			GC.KeepAlive(Owner);
			OnSetItem(index);
		}

		protected sealed override int AddInternal(string value)
		{
			int index;
			// With plain add, the index is the count before the call, so a list of three items
			// reports index 3 for the new one; otherwise the native call returns the index.
			if (add != null)
			{
				index = Count;
				NResult.Check(add(Owner.Handle, NCore.GetNativeStringBytes(value)));
			}
			else
			{
				NResult.Check(addWithIndex(Owner.Handle, NCore.GetNativeStringBytes(value), out index));
			}
			GC.KeepAlive(Owner);
			OnInsertItem(index);
			return index;
		}

		protected sealed override void InsertInternal(int index, string value)
		{
			if (insert == null)
			{
				throw new NotSupportedException();
			}
			NResult.Check(insert(Owner.Handle, index, NCore.GetNativeStringBytes(value)));
			GC.KeepAlive(Owner);
			OnInsertItem(index);
		}

		public sealed override void CopyTo(string[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			int count = Count;
			// Checked before any element is written; arrayIndex 2 with Count 5 needs an array
			// length of at least 7.
			if (arrayIndex + count > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			for (int i = 0; i < count; i++)
			{
				// Strings are read one at a time, since no bulk read is supplied for them.
				array[arrayIndex + i] = GetInternal(i);
			}
		}
	}
}
