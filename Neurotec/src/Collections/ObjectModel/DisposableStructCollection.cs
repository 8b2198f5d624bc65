/*
 * Exposes a native collection of structs that need explicit release as a managed collection of T.
 * Each read takes a TNative from a subclass hook, converts it with the GetToStruct delegate and
 * releases the native copy with the GetDispose delegate. Each write builds a temporary TNative
 * with GetCreate, passes it by reference to the native call and releases it in a finally block.
 * Bulk reads either take a buffer the native side allocates (when SupportsGetAllOut is set) or
 * fill a buffer sized by the caller's count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Collections.Generic;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class DisposableStructCollection<T, TNative> : NSimpleCollection<T>
		where T : struct
		where TNative : struct
	{
		/// <summary>
		/// The three delegate factories drive every conversion: TNative to T, T to a fresh TNative,
		/// and release of a TNative once it has been used.
		/// </summary>
		protected abstract NTypes.NativeStructToStruct<T, TNative> GetToStruct();
		protected abstract NTypes.CreateNativeStruct<T, TNative> GetCreate();
		protected abstract NTypes.DisposeNativeStruct<TNative> GetDispose();

		/// <summary>
		/// Each native hook returns a result code that the callers pass to NResult.Check, so a
		/// failing code is raised as an exception before any value is used.
		/// </summary>
		protected abstract int GetNative(Interop.HNObject handle, int index, out TNative value);

		/// <summary>
		/// GetAllNative fills a buffer the caller allocated and its checked result is the number of
		/// items written, whereas GetAllOutNative allocates the buffer itself and reports its
		/// length.
		/// </summary>
		protected abstract int GetAllNative(Interop.HNObject handle, IntPtr arValues, int valuesLength);
		protected abstract int GetAllOutNative(Interop.HNObject handle, out IntPtr arValues, out int valueCount);

		protected abstract int SetNative(Interop.HNObject handle, int index, [In] ref TNative value);
		protected abstract int AddNative(Interop.HNObject handle, [In] ref TNative value);
		protected abstract int AddWithOutIndexNative(Interop.HNObject handle, [In] ref TNative value, out int index);
		protected abstract int InsertNative(Interop.HNObject handle, int index, [In] ref TNative value);
		protected abstract int RemoveWithOutIndexNative(Interop.HNObject handle, [In] ref TNative value, out int index);

		protected DisposableStructCollection(NObject owner)
			: base(owner)
		{
		}

		protected sealed override T GetInternal(int index)
		{
			TNative nativeValue;
			// The check runs before the try, so a failed get leaves no native value to release.
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out nativeValue));
			if (_owner == null) // GC
			{
				// PlainOwner is kept reachable until the native call has returned, so the
				// collector cannot reclaim it while the call is still using it.
				GC.KeepAlive(PlainOwner);
			}
			try
			{
				return GetToStruct()(ref nativeValue);
			}
			finally
			{
				// Runs even if the conversion throws, so the native copy is released once on every
				// path after a successful get.
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override void GetAllInternal(System.Array array, int index, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr ptr;
				int valueCount;
				// The native side allocates the whole array here, so count is not used on this
				// path.
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out ptr, out valueCount));
				try
				{
					using (var values = new Interop.DisposableValueTypeArray<T, TNative>(GetToStruct(), GetDispose(), ptr, valueCount, true, true))
					{
						// Clearing ptr and valueCount hands the buffer to the wrapper, so the
						// finally block below only has a buffer to release if the wrapper's
						// constructor threw.
						ptr = IntPtr.Zero;
						valueCount = 0;
						values.CopyTo(array, index);
					}
				}
				finally
				{
					NTypes.DisposeArray(GetDispose(), ptr, valueCount);
				}
			}
			else
			{
				using (var values = new Interop.DisposableValueTypeArray<T, TNative>(GetToStruct(), GetDispose(), count))
				{
					// The checked result replaces count with the number of items actually written;
					// for example, a buffer of 10 with 7 items written copies only 7 into the
					// array.
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), values.Ptr, values.Length));
					values.CopyTo(array, index, count);
					if (_owner == null) // GC
					{
						GC.KeepAlive(PlainOwner);
					}
				}
			}
		}

		/// <summary>
		/// Same two paths as the System.Array overload, but copies into a typed T[] starting at
		/// arrayIndex.
		/// </summary>
		protected sealed override void GetAllInternal(T[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr ptr;
				int valueCount;
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out ptr, out valueCount));
				try
				{
					using (var values = new Interop.DisposableValueTypeArray<T, TNative>(GetToStruct(), GetDispose(), ptr, valueCount, true, true))
					{
						ptr = IntPtr.Zero;
						valueCount = 0;
						values.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					NTypes.DisposeArray(GetDispose(), ptr, valueCount);
				}
			}
			else
			{
				using (var values = new Interop.DisposableValueTypeArray<T, TNative>(GetToStruct(), GetDispose(), count))
				{
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), values.Ptr, values.Length));
					values.CopyTo(array, arrayIndex, count);
					if (_owner == null) // GC
					{
						GC.KeepAlive(PlainOwner);
					}
				}
			}
		}

		protected sealed override T[] GetAllOutInternal()
		{
			IntPtr ptr;
			int valueCount;
			NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out ptr, out valueCount));
			try
			{
				using (var values = new Interop.DisposableValueTypeArray<T, TNative>(GetToStruct(), GetDispose(), ptr, valueCount, true, true))
				{
					ptr = IntPtr.Zero;
					valueCount = 0;
					// ToArray runs before the wrapper is disposed, so the returned managed array
					// is complete before the native items are released.
					return values.ToArray();
				}
			}
			finally
			{
				NTypes.DisposeArray(GetDispose(), ptr, valueCount);
			}
		}

		protected sealed override void SetInternal(int index, T value)
		{
			TNative nativeValue;
			// GetCreate is called outside the try, so if it throws there is no native value to
			// release.
			GetCreate()(value, out nativeValue);
			try
			{
				NResult.Check(SetNative(NObject.ToHandle(_owner), index, ref nativeValue));
				if (_owner == null) // GC
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			finally
			{
				// Releases the temporary native value whether or not the set succeeded.
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override void AddPlainInternal(T value)
		{
			TNative nativeValue;
			GetCreate()(value, out nativeValue);
			try
			{
				NResult.Check(AddNative(NObject.ToHandle(_owner), ref nativeValue));
				if (_owner == null) // GC
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			finally
			{
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override int AddWithOutIndexInternal(T value)
		{
			TNative nativeValue;
			GetCreate()(value, out nativeValue);
			try
			{
				int index;
				// The returned index is the position the native side reports for the new item.
				NResult.Check(AddWithOutIndexNative(NObject.ToHandle(_owner), ref nativeValue, out index));
				if (_owner == null) // GC
				{
					GC.KeepAlive(PlainOwner);
				}
				return index;
			}
			finally
			{
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			TNative nativeValue;
			GetCreate()(value, out nativeValue);
			try
			{
				NResult.Check(InsertNative(NObject.ToHandle(_owner), index, ref nativeValue));
				if (_owner == null) // GC
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			finally
			{
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override int RemoveWithOutIndexInternal(T value)
		{
			TNative nativeValue;
			GetCreate()(value, out nativeValue);
			try
			{
				int index;
				// The returned index is the one the native side reports for the removed value.
				NResult.Check(RemoveWithOutIndexNative(NObject.ToHandle(_owner), ref nativeValue, out index));
				if (_owner == null) // GC
				{
					GC.KeepAlive(PlainOwner);
				}
				return index;
			}
			finally
			{
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override Func<IntPtr, int, System.Collections.IList> GetItemsToList()
		{
			// Both delegates are fetched once, when the converter is built, and the same pair
			// serves every later call.
			var toStruct = GetToStruct();
			var dispose = GetDispose();
			return (IntPtr arItems, int itemCount) =>
			{
				// Unlike the bulk-read paths, which pass true for both flags and then hand their
				// pointer over, this wrapper passes false for both.
				using (var items = new Interop.DisposableValueTypeArray<T, TNative>(toStruct, dispose, arItems, itemCount, false, false))
				{
					return items.ToArray();
				}
			};
		}
	}
}
