/*
 * Maps a per-item native value list onto NArrayCollectionBase. Every native call gets baseIndex
 * along with the owner handle, so one collection object reaches the values of whichever
 * base-collection item baseIndex selects. Values of T go to the native side by value, and each
 * result passes through NResult.Check. When there is no _owner, PlainOwner is kept reachable until
 * the native call returns. Bulk reads with a T[] destination choose between three paths: a
 * native-allocated block, filling the caller's array in place, or a temporary native buffer.
 */
using System;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class ValueTypeArrayCollection<T, TBase> : NArrayCollectionBase<T, TBase>
		where T : struct
	{
		protected abstract int GetNative(HNObject handle, int baseIndex, int index, out T value);

		protected abstract int GetAllNative(HNObject handle, int baseIndex, nint arValues, int valuesLength);

		protected abstract int GetAllOutNative(HNObject handle, int baseIndex, out nint arValues, out int valueCount);

		protected abstract int SetNative(HNObject handle, int baseIndex, int index, T value);

		protected abstract int AddNative(HNObject handle, int baseIndex, T value);

		protected abstract int AddWithOutIndexNative(HNObject handle, int baseIndex, T value, out int index);

		protected abstract int InsertNative(HNObject handle, int baseIndex, int index, T value);

		protected abstract int RemoveWithOutIndexNative(HNObject handle, int baseIndex, T value, out int index);

		protected ValueTypeArrayCollection(NObject owner, NCollectionBase<TBase> baseCollection)
			: base(owner, baseCollection)
		{
		}

		protected sealed override T GetInternal(int baseIndex, int index)
		{
			NResult.Check(GetNative(NObject.ToHandle(_owner), baseIndex, index, out var value));
			// GC.KeepAlive keeps PlainOwner from being collected before the native call that used
			// its handle has finished.
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return value;
		}

		protected sealed override void GetAllInternal(int baseIndex, Array array, int arrayIndex, int count)
		{
			// The native-allocated path copies all valueCount values for the item at baseIndex,
			// and count is ignored here.
			if (SupportsGetAllOut)
			{
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), baseIndex, out var arValues, out var valueCount));
				try
				{
					using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
					// After this line the wrapper owns the block, so the finally block's
					// NCore.Free no longer receives the live pointer. A throw during wrapping
					// still leaves it freed.
					arValues = IntPtr.Zero;
					valueCount = 0;
					((NativeArray)valueTypeArray).CopyTo(array, arrayIndex);
				}
				finally
				{
					NCore.Free(arValues);
				}
			}
			else
			{
				using ValueTypeArray<T> valueTypeArray2 = new ValueTypeArray<T>(count);
				// The temporary buffer has count slots, and the checked result is the number
				// written. For example, count 8 with a result of 5 copies 5 values to arrayIndex.
				count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), baseIndex, valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				((NativeArray)valueTypeArray2).CopyTo(array, arrayIndex, count);
			}
		}

		protected sealed override void GetAllInternal(int baseIndex, T[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), baseIndex, out var arValues, out var valueCount));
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
				// When ValueTypeArray<T>.IsDirectForType holds, the wrapper is laid over the
				// caller's array, so the native call fills it in place with no copy afterwards.
				NResult.Check(GetAllNative(NObject.ToHandle(_owner), baseIndex, valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			else
			{
				using ValueTypeArray<T> valueTypeArray3 = new ValueTypeArray<T>(count);
				// Otherwise a separate native buffer receives the values, and CopyTo moves just
				// the reported count into the caller's array.
				count = NResult.Check(GetAllNative(NObject.ToHandle(_owner), baseIndex, valueTypeArray3.Ptr, valueTypeArray3.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				valueTypeArray3.CopyTo(array, arrayIndex, count);
			}
		}

		protected sealed override T[] GetAllOutInternal(int baseIndex)
		{
			// Returns the native-allocated values for baseIndex as a managed array, with the same
			// ownership hand-off that protects the block if wrapping fails.
			NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), baseIndex, out var arValues, out var valueCount));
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

		protected sealed override void SetInternal(int baseIndex, int index, T value)
		{
			NResult.Check(SetNative(NObject.ToHandle(_owner), baseIndex, index, value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override void AddPlainInternal(int baseIndex, T value)
		{
			NResult.Check(AddNative(NObject.ToHandle(_owner), baseIndex, value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int AddWithOutIndexInternal(int baseIndex, T value)
		{
			// index is the position the native call reports for the value added to the list at
			// baseIndex.
			NResult.Check(AddWithOutIndexNative(NObject.ToHandle(_owner), baseIndex, value, out var index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		protected sealed override void InsertInternal(int baseIndex, int index, T value)
		{
			NResult.Check(InsertNative(NObject.ToHandle(_owner), baseIndex, index, value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int RemoveWithOutIndexInternal(int baseIndex, T value)
		{
			// The index returned is taken unchanged from the native removal for the list at
			// baseIndex.
			NResult.Check(RemoveWithOutIndexNative(NObject.ToHandle(_owner), baseIndex, value, out var index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		/// <summary>
		/// Tells the base class that GetAllInternal may be used for bulk reads.
		/// </summary>
		protected override bool SupportsGetAll => true;
	}
}
