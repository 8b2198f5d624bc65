/*
 * Read-only version of the disposable struct collection: it has only the get hooks and no create
 * delegate. A single item is fetched as a native TNative, converted to T and then released. Bulk
 * reads take the native-allocated buffer path when SupportsGetAllOut is set, and otherwise use a
 * caller-sized buffer. The sealed overrides keep the same release order and owner keep-alive steps
 * as the writable collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neurotec.Collections.Generic;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class DisposableStructReadOnlyCollection<T, TNative> : NSimpleReadOnlyCollection<T>
		where T : struct
		where TNative : struct
	{
		/// <summary>
		/// Conversion and release of a native struct. There is no create delegate, because nothing
		/// here builds a TNative from a T.
		/// </summary>
		protected abstract NTypes.NativeStructToStruct<T, TNative> GetToStruct();
		protected abstract NTypes.DisposeNativeStruct<TNative> GetDispose();

		protected abstract int GetNative(Interop.HNObject handle, int index, out TNative value);

		protected abstract int GetAllNative(Interop.HNObject handle, IntPtr arValues, int valuesLength);
		protected abstract int GetAllOutNative(Interop.HNObject handle, out IntPtr arValues, out int valueCount);

		protected DisposableStructReadOnlyCollection(NObject owner)
			: base(owner)
		{
		}

		protected sealed override T GetInternal(int index)
		{
			TNative nativeValue;
			// If the get fails, the exception is raised before the try, so nothing is released.
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out nativeValue));
			if (_owner == null) // GC
			{
				// PlainOwner stays reachable until the native call has finished with it.
				GC.KeepAlive(PlainOwner);
			}
			try
			{
				return GetToStruct()(ref nativeValue);
			}
			finally
			{
				// Releases the native copy even when the conversion throws.
				GetDispose()(ref nativeValue);
			}
		}

		protected sealed override void GetAllInternal(System.Array array, int index, int count)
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
						// Zeroing ptr and valueCount passes the native buffer to the wrapper, so
						// the finally block releases it only if the wrapper was never created.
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
					// The checked result is how many items the native side wrote, and only that
					// many are copied; for example, a count of 4 with 2 written copies 2.
					count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), values.Ptr, values.Length));
					values.CopyTo(array, index, count);
					if (_owner == null) // GC
					{
						GC.KeepAlive(PlainOwner);
					}
				}
			}
		}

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
					// Same pattern as above: count shrinks to the number of items actually written
					// before copying into the typed array.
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
				// The native side allocates and sizes the array; the wrapper converts every item
				// into the returned T[].
				using (var values = new Interop.DisposableValueTypeArray<T, TNative>(GetToStruct(), GetDispose(), ptr, valueCount, true, true))
				{
					ptr = IntPtr.Zero;
					valueCount = 0;
					return values.ToArray();
				}
			}
			finally
			{
				NTypes.DisposeArray(GetDispose(), ptr, valueCount);
			}
		}

		protected sealed override Func<IntPtr, int, System.Collections.IList> GetItemsToList()
		{
			var toStruct = GetToStruct();
			var dispose = GetDispose();
			// The delegates captured above are reused by every call of the returned converter.
			return (IntPtr arItems, int itemCount) =>
			{
				using (var items = new Interop.DisposableValueTypeArray<T, TNative>(toStruct, dispose, arItems, itemCount, false, false))
				{
					return items.ToArray();
				}
			};
		}
	}
}
