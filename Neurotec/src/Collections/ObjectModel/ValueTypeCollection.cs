/*
 * Wraps a native list of value-type elements, held by a native object, as a writable simple
 * collection. Each override calls the matching abstract native method with the owner's handle and
 * passes T by value, then lets NResult.Check throw on a failing code. When _owner is null,
 * PlainOwner is kept reachable until the call returns. Bulk reads use a native-allocated block
 * when SupportsGetAllOut is set. Otherwise they fill the caller's array in place or go through a
 * temporary native buffer, depending on ValueTypeArray<T>.IsDirectForType.
 */
using System;
using System.Collections;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class ValueTypeCollection<T> : NSimpleCollection<T>
		where T : struct
	{
		protected abstract int GetNative(HNObject handle, int index, out T value);

		protected abstract int GetAllNative(HNObject handle, nint arValues, int valuesLength);

		protected abstract int GetAllOutNative(HNObject handle, out nint arValues, out int valueCount);

		protected abstract int SetNative(HNObject handle, int index, T value);

		protected abstract int AddNative(HNObject handle, T value);

		protected abstract int AddWithOutIndexNative(HNObject handle, T value, out int index);

		protected abstract int InsertNative(HNObject handle, int index, T value);

		protected abstract int RemoveWithOutIndexNative(HNObject handle, T value, out int index);

		protected ValueTypeCollection(NObject owner)
			: base(owner)
		{
		}

		protected sealed override T GetInternal(int index)
		{
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out var value));
			// Without an owner, GC.KeepAlive ensures PlainOwner outlives the native call made with
			// the handle.
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return value;
		}

		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			// The native-allocated path copies every returned value starting at index, and the
			// caller's count plays no part.
			if (SupportsGetAllOut)
			{
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out var arValues, out var valueCount));
				try
				{
					using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
					// Zeroing arValues transfers the block to the wrapper, which frees it on
					// dispose. The finally block only deals with a block that never reached the
					// wrapper.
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
				// count is overwritten with the checked result, so a shorter native answer is
				// copied exactly. For example, 10 slots with a result of 3 copies 3 values.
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
				// When IsDirectForType holds, the wrapper sits on the caller's array from
				// arrayIndex, so the native call writes the results there directly.
				NResult.Check(GetAllNative(NObject.ToHandle(_owner), valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			else
			{
				using ValueTypeArray<T> valueTypeArray3 = new ValueTypeArray<T>(count);
				// Otherwise the values land in a temporary native buffer first. CopyTo then moves
				// only the reported count, converting them into the caller's array.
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
				// ToArray copies the values out before the using block disposes the wrapper and
				// releases the native block.
				return valueTypeArray.ToArray();
			}
			finally
			{
				NCore.Free(arValues);
			}
		}

		protected sealed override void SetInternal(int index, T value)
		{
			NResult.Check(SetNative(NObject.ToHandle(_owner), index, value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override void AddPlainInternal(T value)
		{
			NResult.Check(AddNative(NObject.ToHandle(_owner), value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int AddWithOutIndexInternal(T value)
		{
			// index carries the position the native call reports for the newly added value.
			NResult.Check(AddWithOutIndexNative(NObject.ToHandle(_owner), value, out var index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			NResult.Check(InsertNative(NObject.ToHandle(_owner), index, value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int RemoveWithOutIndexInternal(T value)
		{
			// The index returned comes straight from the native removal call.
			NResult.Check(RemoveWithOutIndexNative(NObject.ToHandle(_owner), value, out var index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		protected sealed override Func<nint, int, IList> GetItemsToList()
		{
			// The caller of this converter keeps ownership of arItems, so the wrapper does not
			// free it and ToArray copies the values out.
			return (nint arItems, int itemCount) =>
			{
				using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arItems, itemCount, ownsPtr: false);
				return valueTypeArray.ToArray();
			};
		}

		protected override bool SupportsGetAll => true;
	}
}
