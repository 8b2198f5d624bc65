/*
 * Keeps a changeable list of NObject wrappers whose items live in a native collection reached
 * through the owner's handle. Each operation calls a native hook declared in NObjectCollectionBase
 * and checks the result with NResult.Check. Returned handles are wrapped as T using the Cache
 * setting and Owner. Bulk reads take either an array the native side allocates, when
 * SupportsGetAllOut is set, or a buffer sized to the caller's count. When there is no owner
 * object, PlainOwner is kept alive past each native call instead.
 */
using System;
using System.Collections.Generic;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectCollection<T> : NObjectCollectionBase<T>
		where T : NObject
	{
		protected sealed override T GetInternal(int index)
		{
			HNObject hValue;
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out hValue));
			// GC.KeepAlive stops PlainOwner from being collected until the native call above has
			// returned.
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			// If wrapping the handle throws, the handle is disposed before the exception
			// propagates, because no wrapper holds it.
			try
			{
				return NObject.FromHandle<T>(hValue, Cache, Owner);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			// There are two ways to read in bulk: with SupportsGetAllOut the native side allocates
			// and fills an array of its own size; otherwise a buffer of count handles is allocated
			// here and filled by GetAllNative.
			if (SupportsGetAllOut)
			{
				IntPtr arhValues;
				int valueCount;
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arhValues, out valueCount));
				try
				{
					using (var items = new NObjectArray<T>(arhValues, valueCount, true, true, Cache, Owner))
					{
						// Once items holds the array, the locals are zeroed, so the finally block
						// passes a zero pointer and count. If the NObjectArray constructor throws
						// first, finally still gets the original pointer and count.
						arhValues = IntPtr.Zero;
						valueCount = 0;

						items.CopyTo(array, index);
					}
				}
				finally
				{
					NObject.UnrefArray(arhValues, valueCount);
				}
			}
			else
			{
				using (var items = new NObjectArray<T>(count, true, Cache, Owner))
				{
					// GetAllNative returns how many handles it wrote, and only that many are
					// copied; for example, a buffer of 5 with 4 written copies 4 items starting at
					// index.
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), items.Ptr, count));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}

					items.CopyTo(array, index, count);
				}
			}
		}

		/// <summary>
		/// Uses the same two ways as the Array overload, but writes into a typed array.
		/// </summary>
		protected sealed override void GetAllInternal(T[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arhValues;
				int valueCount;
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arhValues, out valueCount));
				try
				{
					using (var items = new NObjectArray<T>(arhValues, valueCount, true, true, Cache, Owner))
					{
						arhValues = IntPtr.Zero;
						valueCount = 0;

						items.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					NObject.UnrefArray(arhValues, valueCount);
				}
			}
			else
			{
				using (var items = new NObjectArray<T>(count, true, Cache, Owner))
				{
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), items.Ptr, count));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}

					items.CopyTo(array, arrayIndex, count);
				}
			}
		}

		/// <summary>
		/// ToArray calls this only when SupportsGetAllOut is set; the result length is the native
		/// valueCount, not an earlier Count read.
		/// </summary>
		protected sealed override T[] GetAllOutInternal()
		{
			IntPtr arhValues;
			int valueCount;
			NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arhValues, out valueCount));
			try
			{
				using (var items = new NObjectArray<T>(arhValues, valueCount, true, true, Cache, Owner))
				{
					arhValues = IntPtr.Zero;
					valueCount = 0;

					return items.ToArray();
				}
			}
			finally
			{
				NObject.UnrefArray(arhValues, valueCount);
			}
		}

		protected sealed override void SetInternal(int index, T value)
		{
			NResult.Check(SetNative(NObject.ToHandle(_owner), index, NObject.ToHandle(value)));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override void AddPlainInternal(T value)
		{
			NResult.Check(AddNative(NObject.ToHandle(_owner), NObject.ToHandle(value)));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int AddWithOutIndexInternal(T value)
		{
			int index;
			NResult.Check(AddWithOutIndexNative(NObject.ToHandle(_owner), NObject.ToHandle(value), out index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}

			return index;
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			NResult.Check(InsertNative(NObject.ToHandle(_owner), index, NObject.ToHandle(value)));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int RemoveWithOutIndexInternal(T value)
		{
			int index;
			NResult.Check(RemoveWithOutIndexNative(NObject.ToHandle(_owner), NObject.ToHandle(value), out index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}

			return index;
		}

		/// <summary>
		/// Builds the converter that the collection-changed callback uses to turn a notification's
		/// native item array into a list of T. Cache is read once here, not on each notification,
		/// and the wrappers get no owner.
		/// </summary>
		protected sealed override Func<IntPtr, int, System.Collections.IList> GetItemsToList()
		{
			bool cache = Cache;
			return (arItems, itemCount) =>
			{
				using (var items = new NObjectArray<T>(arItems, itemCount, false, false, cache, null))
				{
					return items.ToArray();
				}
			};
		}

		protected NObjectCollection(NObject owner)
			: base(owner)
		{

		}

		/// <summary>
		/// Passed to every FromHandle and NObjectArray call in this class; derived classes override
		/// it to change how wrappers are created.
		/// </summary>
		protected virtual bool Cache
		{
			get
			{
				return true;
			}
		}

		public sealed override int IndexOf(T item)
		{
			return IndexOf(NObject.ToHandle(item));
		}

		/// <summary>
		/// Scans the collection in order, comparing the given handle with each element through
		/// NObjectEquals; the using block disposes every fetched handle, including the one that
		/// matches. Count is read once, so with 3 items and a match at index 1 it makes two native
		/// fetches and returns 1; with no match it returns -1.
		/// </summary>
		public int IndexOf(HNObject handle)
		{
			if (handle == null)
			{
				throw new ArgumentNullException("handle");
			}

			int count = Count;
			HNObject hValue;
			var hHandle = NObject.ToHandle(_owner);
			for (int i = 0; i < count; i++)
			{
				NResult.Check(GetNative(hHandle, i, out hValue));
				using (hValue)
				{
					bool equal;
					NResult.Check(NObject.NObjectEquals(handle, hValue, out equal));
					if (equal)
					{
						return i;
					}
				}
			}

			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}

			return -1;
		}

		public virtual bool Contains(HNObject handle)
		{
			return IndexOf(handle) != -1;
		}

		/// <summary>
		/// Takes two steps: IndexOf locates the handle, then GetInternal fetches and wraps the
		/// element again. It returns null when the handle is not found and throws for a null
		/// handle.
		/// </summary>
		public T this[HNObject handle]
		{
			get
			{
				int index = IndexOf(handle);
				if (index != -1)
				{
					return GetInternal(index);
				}
				return default(T);
			}
		}
	}
}
