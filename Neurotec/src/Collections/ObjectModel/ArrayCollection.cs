/*
 * Exposes a native collection of array objects, owned by an NObject, as managed System.Array
 * values. Reads turn each native NArray handle into a managed array through NArray.ToArray. Writes
 * wrap the managed Array in a temporary NArray with NArray.FromArray, pass its handle to the
 * native call and dispose it afterwards. Bulk reads use GetAllOutNative when SupportsGetAllOut is
 * true, and otherwise fill a buffer sized by the caller through GetAllNative. Every native result
 * goes through NResult.Check, so a failing call throws before any data is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class ArrayCollection : NObjectCollectionBase<Array>
	{
		protected ArrayCollection(NObject owner) : base(owner)
		{
		}

		/// <summary>
		/// Reads one item: the native getter returns an NArray handle, which is wrapped, copied
		/// into a managed Array and released when the wrapper is disposed.
		/// </summary>
		protected sealed override Array GetInternal(int index)
		{
			HNObject hArray;
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out hArray));
			// With no NObject owner, the plain owner is kept reachable until the native call has
			// returned.
			if (_owner == null)
				GC.KeepAlive(PlainOwner);
			try
			{
				using (NArray array = NObject.FromHandle<NArray>(hArray, false))
				{
					// Clearing hArray once the wrapper exists means the catch block disposes the
					// raw handle only when wrapping itself failed.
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
			// Prefers the native call that allocates and returns all items; otherwise a buffer of
			// count slots is filled.
			if (SupportsGetAllOut)
			{
				IntPtr arItems;
				int cItems;

				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out arItems, out cItems));
				try
				{
					using (ArrayArray arr = new ArrayArray(arItems, cItems, true, true))
					{
						// Zeroing the pointer and count once the wrapper holds them means the
						// finally block passes them to UnrefArray only if the wrapper was never
						// created.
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
					// The checked result is used as the number of items the native side wrote, and
					// only that many are copied to the destination.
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

		protected sealed override void SetInternal(int index, Array value)
		{
			// Every write converts the managed Array into a temporary NArray, passes its handle,
			// and disposes it when the call returns.
			using (NArray array = NArray.FromArray(value))
			{
				NResult.Check(SetNative(NObject.ToHandle(_owner), index, NObject.ToHandle(array)));
				if (_owner == null)
					GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override void AddPlainInternal(Array value)
		{
			using (NArray array = NArray.FromArray(value))
			{
				NResult.Check(AddNative(NObject.ToHandle(_owner), NObject.ToHandle(array)));
			}
		}

		protected sealed override int AddWithOutIndexInternal(Array value)
		{
			using (NArray array = NArray.FromArray(value))
			{
				int index;

				NResult.Check(AddWithOutIndexNative(NObject.ToHandle(_owner), NObject.ToHandle(array), out index));
				if (_owner == null)
					GC.KeepAlive(PlainOwner);
				return index;
			}
		}

		protected sealed override void InsertInternal(int index, Array value)
		{
			using (NArray array = NArray.FromArray(value))
			{
				NResult.Check(InsertNative(NObject.ToHandle(_owner), index, NObject.ToHandle(array)));
				if (_owner == null)
					GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int RemoveWithOutIndexInternal(Array value)
		{
			using (NArray array = NArray.FromArray(value))
			{
				int index;

				NResult.Check(RemoveWithOutIndexNative(NObject.ToHandle(_owner), NObject.ToHandle(array), out index));
				if (_owner == null)
					GC.KeepAlive(PlainOwner);
				return index;
			}
		}

		protected sealed override Func<IntPtr, int, IList> GetItemsToList()
		{
			// The delegate copies itemCount items from a native pointer into a managed Array[] and
			// disposes the wrapper once copying is done.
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
