/*
 * Read-only view of a native collection of array objects owned by an NObject, returning managed
 * System.Array values. It uses the same read path as ArrayCollection: native NArray handles are
 * wrapped and copied out with NArray.ToArray. Bulk reads take the native allocate-and-return call
 * when SupportsGetAllOut is true, and otherwise a buffer of count slots.
 */
using System;
using System.Collections;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class ArrayReadOnlyCollection : NObjectReadOnlyCollectionBase<Array>
	{
		protected ArrayReadOnlyCollection(NObject owner) : base(owner)
		{
		}

		/// <summary>
		/// Wraps the returned NArray handle, copies it into a managed Array, and releases the
		/// wrapper when the copy is done.
		/// </summary>
		protected sealed override Array GetInternal(int index)
		{
			Interop.HNObject hArray;
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out hArray));
			if (_owner == null)
				GC.KeepAlive(PlainOwner);
			try
			{
				using (NArray array = NObject.FromHandle<NArray>(hArray, false))
				{
					// After wrapping, hArray is nulled so the catch block disposes the raw handle
					// only if creating the wrapper threw.
					hArray = null;
					return NArray.ToArray(array);
				}
			}
			catch
			{
				if (hArray != null)
					hArray.Dispose();
				throw;
			}
		}

		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			// Uses the native call that allocates the whole result when available; otherwise the
			// caller's count sizes the buffer.
			if (SupportsGetAllOut)
			{
				IntPtr arItems;
				int cItems;

				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arItems, out cItems));
				try
				{
					using (ArrayArray arr = new ArrayArray(arItems, cItems, true, true))
					{
						// Zeroing these hands the items to the wrapper, so the finally block
						// releases them itself only when construction failed.
						arItems = IntPtr.Zero;
						cItems = 0;
						arr.CopyTo(array, index);
					}
				}
				finally
				{
					NObject.UnrefArray(arItems, cItems);
				}
			}
			else
			{
				using (ArrayArray arr = new ArrayArray(count))
				{
					// The checked return value is the number of items actually written, and only
					// that many are copied.
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), arr.Ptr, count));
					if (_owner == null)
						GC.KeepAlive(PlainOwner);
					arr.CopyTo(array, index, count);
				}
			}
		}

		protected sealed override void GetAllInternal(Array[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arItems;
				int cItems;

				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arItems, out cItems));
				try
				{
					using (ArrayArray arr = new ArrayArray(arItems, cItems, true, true))
					{
						arItems = IntPtr.Zero;
						cItems = 0;
						arr.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					NObject.UnrefArray(arItems, cItems);
				}
			}
			else
			{
				using (ArrayArray arr = new ArrayArray(count))
				{
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), arr.Ptr, count));
					if (_owner == null)
						GC.KeepAlive(PlainOwner);
					arr.CopyTo(array, arrayIndex, count);
				}
			}
		}

		protected sealed override Array[] GetAllOutInternal()
		{
			IntPtr arItems;
			int cItems;

			NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arItems, out cItems));
			try
			{
				using (ArrayArray arr = new ArrayArray(arItems, cItems, true, true))
				{
					arItems = IntPtr.Zero;
					cItems = 0;
					return arr.ToArray();
				}
			}
			finally
			{
				NObject.UnrefArray(arItems, cItems);
			}
		}

		protected sealed override Func<IntPtr, int, IList> GetItemsToList()
		{
			// Copies itemCount native items into a managed Array[], disposing the wrapper after
			// the copy.
			return (arItems, itemCount) =>
			{
				using (ArrayArray arr = new ArrayArray(arItems, itemCount, false, false))
				{
					return arr.ToArray();
				}
			};
		}
	}
}
