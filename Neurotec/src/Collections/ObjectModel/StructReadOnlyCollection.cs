/*
 * Exposes a native list of structs as a read-only collection. Only the get, get-all and
 * get-all-out native calls are bound. Each read turns the owner into a handle, lets NResult.Check
 * raise on a failing code, and, when there is no owner, keeps PlainOwner alive until the native
 * call returns.
 */
using System;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class StructReadOnlyCollection<T> : NSimpleReadOnlyCollection<T>
		where T : struct
	{
		protected abstract int GetNative(HNObject handle, int index, out T value);

		protected abstract int GetAllNative(HNObject handle, nint arValues, int valuesLength);

		protected abstract int GetAllOutNative(HNObject handle, out nint arValues, out int valueCount);

		protected StructReadOnlyCollection(NObject owner)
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
			// When the native side can allocate the result, all valueCount values are copied from
			// index, whatever count was passed.
			if (SupportsGetAllOut)
			{
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out var arValues, out var valueCount));
				try
				{
					using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
					// Clearing arValues passes ownership to the disposing wrapper, so the finally
					// block only frees a block that was never wrapped.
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
				// The checked result replaces count, so only the values actually written are
				// copied. For example, 10 slots with a result of 4 copies 4 values.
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
			else
			{
				using ValueTypeArray<T> valueTypeArray2 = new ValueTypeArray<T>(array, arrayIndex, count);
				// The native call writes straight into the caller's array through the wrapper
				// built over arrayIndex and count.
				NResult.Check(GetAllNative(NObject.ToHandle(_owner), valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		protected sealed override T[] GetAllOutInternal()
		{
			// NResult.Check runs before the try, so a failing call throws without anything to
			// free.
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

		protected sealed override Func<nint, int, System.Collections.IList> GetItemsToList()
		{
			// The base class keeps ownership of arItems, so the wrapper only reads it and ToArray
			// copies the values out.
			return (nint arItems, int itemCount) =>
			{
				using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arItems, itemCount, ownsPtr: false);
				return valueTypeArray.ToArray();
			};
		}

		protected override bool SupportsGetAll => true;
	}
}
