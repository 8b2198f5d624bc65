/*
 * Works like NObjectCollection but read-only: indexed and bulk reads go to native hooks on the
 * owner's handle, and each returned handle is wrapped as T. Unlike the changeable version, it
 * creates wrappers without an owner, both for single items and for bulk arrays. IndexOf and the
 * handle indexer search by native object equality, not by wrapper identity.
 */
using System;
using System.Collections.Generic;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NObjectReadOnlyCollection<T> : NObjectReadOnlyCollectionBase<T>
		where T : NObject
	{
		protected sealed override T GetInternal(int index)
		{
			HNObject hValue;
			// When there is no owner object, PlainOwner is kept reachable until the native call
			// returns.
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out hValue));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			// A handle that fails to wrap is disposed before the exception propagates.
			try
			{
				return NObject.FromHandle<T>(hValue, Cache);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			// With SupportsGetAllOut the native side allocates the array; otherwise count handles
			// are allocated here, and the native return value tells how many were filled.
			if (SupportsGetAllOut)
			{
				IntPtr arhValues;
				int valueCount;
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arhValues, out valueCount));
				try
				{
					using (var items = new NObjectArray<T>(arhValues, valueCount, true, true, Cache, null))
					{
						// Clearing the locals hands the array over to items, so the finally block
						// then passes zeros. If constructing items threw, finally still passes the
						// original array.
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
				using (var items = new NObjectArray<T>(count, true, Cache, null))
				{
					// Copies only as many handles as the native call reports, which can be fewer
					// than count.
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), items.Ptr, count));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}

					items.CopyTo(array, index, count);
				}
			}
		}

		protected sealed override void GetAllInternal(T[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arhValues;
				int valueCount;
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arhValues, out valueCount));
				try
				{
					using (var items = new NObjectArray<T>(arhValues, valueCount, true, true, Cache, null))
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
				using (var items = new NObjectArray<T>(count, true, Cache, null))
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
		/// The array length follows the native valueCount.
		/// </summary>
		protected sealed override T[] GetAllOutInternal()
		{
			IntPtr arhValues;
			int valueCount;
			NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arhValues, out valueCount));
			try
			{
				using (var items = new NObjectArray<T>(arhValues, valueCount, true, true, Cache, null))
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

		/// <summary>
		/// Converter for collection-changed notifications; Cache is captured once, when the
		/// converter is built.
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

		protected NObjectReadOnlyCollection(NObject owner)
			: base(owner)
		{

		}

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
		/// Visits every element until a match, disposing each fetched handle, and returns the first
		/// index whose native object equals handle, or -1. A null handle throws
		/// ArgumentNullException.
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
		/// Returns null when handle is not an element; otherwise it fetches the element a second
		/// time by index.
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
