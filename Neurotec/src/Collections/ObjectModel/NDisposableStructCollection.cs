/*
 * Adapts a list held behind the owner's native handle so that its elements read and write as
 * managed struct values of type T, while each element crosses the boundary as a temporary native
 * TNative that must be released. Callers supply delegates for the native calls and three
 * converters: toStruct turns a fetched native value into T, create builds a native value from T,
 * and dispose releases it. Each read, set, add and insert works on one native value and disposes
 * it in a finally block, so it is released whether the call or conversion succeeds or throws.
 * Count, capacity and removal are passed to the base class.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NDisposableStructCollection<T, TNative> : NSimpleCollection<T>
			where T : struct
			where TNative : struct
	{
		/// <summary>
		/// Native call shapes that take the owner's handle; each returns a status code that is
		/// passed to NResult.Check.
		/// </summary>
		protected delegate int GetWithHandle(HNObject handle, int index, out TNative value);
		protected delegate int SetWithHandle(HNObject handle, int index, [In] ref TNative value);
		protected delegate int AddWithHandle(HNObject handle, [In] ref TNative value);
		protected delegate int AddWithHandleAndOutIndex(HNObject handle, [In] ref TNative value, out int index);
		protected delegate int InsertWithHandle(HNObject handle, int index, [In] ref TNative value);
		/// <summary>
		/// Converters: ToStruct reads a native value into T, and Create builds a native value that
		/// must later be released with Dispose.
		/// </summary>
		protected delegate T ToStruct([In] ref TNative value);
		protected delegate void Create(T value, out TNative v);
		protected delegate void Dispose([In] ref TNative value);

		private GetWithHandle getWithHandle;
		private SetWithHandle setWithHandle;
		private AddWithHandle addWithHandle;
		private AddWithHandleAndOutIndex addWithHandleAndOutIndex;
		private InsertWithHandle insertWithHandle;
		private ToStruct toStruct;
		private Create create;
		private Dispose dispose;

		/// <summary>
		/// Required delegates are get, toStruct, create and dispose. Set, add and insert may be
		/// null, in which case the matching operation throws NotSupportedException. This overload
		/// stores the add variant that reports no index.
		/// </summary>
		protected NDisposableStructCollection(INObject owner, GetCountWithHandle getCount, GetCapacityWithHandle getCapacity, SetCapacityWithHandle setCapacity, GetWithHandle get, SetWithHandle set, AddWithHandle add, InsertWithHandle insert, RemoveAtWithHandle removeAt, RemoveRangeWithHandle removeRange, ClearWithHandle clear, ToStruct toStruct, Create create, Dispose dispose)
				: base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
		{
			if (get == null) throw new System.ArgumentNullException("get");
			if (toStruct == null) throw new System.ArgumentNullException("toStruct");
			if (create == null) throw new System.ArgumentNullException("create");
			if (dispose == null) throw new System.ArgumentNullException("dispose");
			this.getWithHandle = get;
			this.setWithHandle = set;
			this.addWithHandle = add;
			this.insertWithHandle = insert;
			this.toStruct = toStruct;
			this.create = create;
			this.dispose = dispose;
		}

		/// <summary>
		/// Same as the other constructor, but it stores the add variant that returns the new
		/// element's index and leaves the plain add field null.
		/// </summary>
		protected NDisposableStructCollection(INObject owner, GetCountWithHandle getCount, GetCapacityWithHandle getCapacity, SetCapacityWithHandle setCapacity, GetWithHandle get, SetWithHandle set, AddWithHandleAndOutIndex addWithOutIndex, InsertWithHandle insert, RemoveAtWithHandle removeAt, RemoveRangeWithHandle removeRange, ClearWithHandle clear, ToStruct toStruct, Create create, Dispose dispose)
				: base(owner, getCount, getCapacity, setCapacity, removeAt, removeRange, clear)
		{
			if (get == null) throw new System.ArgumentNullException("get");
			if (toStruct == null) throw new System.ArgumentNullException("toStruct");
			if (create == null) throw new System.ArgumentNullException("create");
			if (dispose == null) throw new System.ArgumentNullException("dispose");
			this.getWithHandle = get;
			this.setWithHandle = set;
			this.addWithHandleAndOutIndex = addWithOutIndex;
			this.insertWithHandle = insert;
			this.toStruct = toStruct;
			this.create = create;
			this.dispose = dispose;
		}

		protected sealed override T GetInternal(int index)
		{
			TNative value;
			// The finally releases the fetched value even when toStruct throws.
			NResult.Check(getWithHandle(Owner.SafeHandle, index, out value));
			try
			{
				return toStruct(ref value);
			}
			finally
			{
				dispose(ref value);
			}
		}

		protected sealed override void SetInternal(int index, T value)
		{
			if (setWithHandle == null) throw new System.NotSupportedException();
			TNative v;
			create(value, out v);
			try
			{
				NResult.Check(setWithHandle(Owner.SafeHandle, index, ref v));
			}
			finally
			{
				dispose(ref v);
			}
		}

		protected sealed override int AddInternal(T value)
		{
			TNative v;
			create(value, out v);
			try
			{
				int index;
				if (addWithHandle != null)
				{
					// Count is read before adding because the plain add returns no index, so the
					// new element is taken to land at the old end. For example, with 3 elements
					// the returned index is 3.
					index = Count;
					NResult.Check(addWithHandle(Owner.SafeHandle, ref v));
				}
				else if (addWithHandleAndOutIndex != null)
				{
					NResult.Check(addWithHandleAndOutIndex(Owner.SafeHandle, ref v, out index));
				}
				else
				{
					throw new System.NotSupportedException();
				}
				return index;
			}
			finally
			{
				dispose(ref v);
			}
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			if (insertWithHandle == null) throw new System.NotSupportedException();
			TNative v;
			create(value, out v);
			try
			{
				NResult.Check(insertWithHandle(Owner.SafeHandle, index, ref v));
			}
			finally
			{
				dispose(ref v);
			}
		}
	}
}
