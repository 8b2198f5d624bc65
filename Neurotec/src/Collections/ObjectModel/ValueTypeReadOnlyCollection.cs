/*
 * Presents a native list of value-type elements as a read-only collection, built on only the get,
 * get-all and get-all-out native calls. Each read passes the owner's handle, lets NResult.Check
 * throw on a failing code, and keeps PlainOwner reachable when there is no owner. The T[] bulk
 * read has three paths: a native-allocated block, writing in place into the caller's array, or a
 * temporary native buffer followed by a copy.
 */
using System;
using System.Collections;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class ValueTypeReadOnlyCollection<T> : NSimpleReadOnlyCollection<T>
		where T : struct
	{
		protected abstract int GetNative(HNObject handle, int index, out T value);

		protected abstract int GetAllNative(HNObject handle, nint arValues, int valuesLength);

		protected abstract int GetAllOutNative(HNObject handle, out nint arValues, out int valueCount);

		protected ValueTypeReadOnlyCollection(NObject owner)
			: base(owner)
		{
		}

		protected sealed override T GetInternal(int index)
		{
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out var value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return value;
		}

		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			if (SupportsGetAllOut)
			{
				// Here the native side sizes and allocates the result itself, and all valueCount
				// values are copied from index.
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out var arValues, out var valueCount));
				try
				{
					using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
					// The wrapper now owns the block, so NCore.Free in the finally block no longer
					// receives it. An exception while wrapping still leaves the block freed there.
					arValues = IntPtr.Zero;
					valueCount = 0;
					((NativeArray)valueTypeArray).CopyTo(array, index);
				}
				finally
				{
					NCore.Free(arValues);
				}
			}
			else
			{
				using ValueTypeArray<T> valueTypeArray2 = new ValueTypeArray<T>(count);
				// Only the number of values the native call reports is copied. For example, a
				// 6-slot buffer with a result of 2 copies 2 values.
				count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				((NativeArray)valueTypeArray2).CopyTo(array, index, count);
			}
		}

		protected sealed override void GetAllInternal(T[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out var arValues, out var valueCount));
				try
				{
					using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
					arValues = IntPtr.Zero;
					valueCount = 0;
					valueTypeArray.CopyTo(array, arrayIndex);
				}
				finally
				{
					NCore.Free(arValues);
				}
			}
			else if (ValueTypeArray<T>.IsDirectForType)
			{
				using ValueTypeArray<T> valueTypeArray2 = new ValueTypeArray<T>(array, arrayIndex, count);
				// With IsDirectForType, the native call fills the caller's array in place through
				// the wrapper, and nothing is copied afterwards.
				NResult.Check(GetAllNative(NObject.ToHandle(_owner), valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			else
			{
				using ValueTypeArray<T> valueTypeArray3 = new ValueTypeArray<T>(count);
				// Otherwise a separate native buffer is filled first, and only the reported count
				// is copied into array at arrayIndex.
				count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), valueTypeArray3.Ptr, valueTypeArray3.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				valueTypeArray3.CopyTo(array, arrayIndex, count);
			}
		}

		protected sealed override T[] GetAllOutInternal()
		{
			NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out var arValues, out var valueCount));
			try
			{
				using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
				arValues = IntPtr.Zero;
				valueCount = 0;
				return valueTypeArray.ToArray();
			}
			finally
			{
				NCore.Free(arValues);
			}
		}

		protected sealed override Func<nint, int, IList> GetItemsToList()
		{
			// arItems stays owned by the caller, so the wrapper is created with ownsPtr: false and
			// only copies the values out.
			return (nint arItems, int itemCount) =>
			{
				using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arItems, itemCount, ownsPtr: false);
				return valueTypeArray.ToArray();
			};
		}

		protected override bool SupportsGetAll => true;
	}
}
