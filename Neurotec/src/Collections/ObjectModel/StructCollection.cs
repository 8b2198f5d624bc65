/*
 * Adapts a native list of struct values, held by a native object, to the managed simple-collection
 * base. Each sealed override turns the owner into a handle and calls the matching abstract native
 * method that a subclass binds. NResult.Check then turns a failing result code into an exception.
 * Values go to the native side by [In] ref, so only the input direction is marshaled. Bulk reads
 * take one of two paths: the native side hands back a block it allocated, when the base reports
 * SupportsGetAllOut, or it fills a buffer sized from the caller's count.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class StructCollection<T> : NSimpleCollection<T>
		where T : struct
	{
		protected abstract int GetNative(HNObject handle, int index, out T value);

		protected abstract int GetAllNative(HNObject handle, nint arValues, int valuesLength);

		protected abstract int GetAllOutNative(HNObject handle, out nint arValues, out int valueCount);

		protected abstract int SetNative(HNObject handle, int index, [In] ref T value);

		protected abstract int AddNative(HNObject handle, [In] ref T value);

		protected abstract int AddWithOutIndexNative(HNObject handle, [In] ref T value, out int index);

		protected abstract int InsertNative(HNObject handle, int index, [In] ref T value);

		protected abstract int RemoveWithOutIndexNative(HNObject handle, [In] ref T value, out int index);

		protected StructCollection(NObject owner)
			: base(owner)
		{
		}

		protected sealed override T GetInternal(int index)
		{
			NResult.Check(GetNative(NObject.ToHandle(_owner), index, out var value));
			// With no _owner, PlainOwner is kept reachable up to this point, so the garbage
			// collector cannot reclaim it before the native call has returned.
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return value;
		}

		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			// On this path the native side allocates the whole block, count is not consulted, and
			// all valueCount values are copied starting at index.
			if (SupportsGetAllOut)
			{
				NResult.Check(GetAllOutNative(NObject.ToHandle(_owner), out var arValues, out var valueCount));
				try
				{
					using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arValues, valueCount, ownsPtr: true);
					// Zeroing arValues hands the block to the wrapper, which owns it through
					// ownsPtr: true, so the finally block does not pass it to NCore.Free again. If
					// the constructor throws before this line, the finally block still frees it.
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
				// The buffer has count slots, and the checked result is taken as the number
				// written. For example, count 10 with a result of 7 copies only 7 values into
				// array.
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
				// The wrapper spans the caller's array from arrayIndex for count elements, and no
				// copy step follows, so the native call must fill array through the wrapper's Ptr.
				NResult.Check(GetAllNative(NObject.ToHandle(_owner), valueTypeArray2.Ptr, valueTypeArray2.Length));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		protected sealed override T[] GetAllOutInternal()
		{
			// This method always uses the native-allocated path and returns valueCount elements.
			// If the native call fails, NResult.Check throws before any block is wrapped.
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

		protected sealed override void SetInternal(int index, T value)
		{
			NResult.Check(SetNative(NObject.ToHandle(_owner), index, ref value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override void AddPlainInternal(T value)
		{
			NResult.Check(AddNative(NObject.ToHandle(_owner), ref value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int AddWithOutIndexInternal(T value)
		{
			// index receives the position the native call reports for the added value.
			NResult.Check(AddWithOutIndexNative(NObject.ToHandle(_owner), ref value, out var index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		protected sealed override void InsertInternal(int index, T value)
		{
			NResult.Check(InsertNative(NObject.ToHandle(_owner), index, ref value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override int RemoveWithOutIndexInternal(T value)
		{
			// The returned index is whatever the native removal reports, passed through unchanged.
			NResult.Check(RemoveWithOutIndexNative(NObject.ToHandle(_owner), ref value, out var index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		protected sealed override Func<nint, int, System.Collections.IList> GetItemsToList()
		{
			// Converts a native block handed over by the base class. ownsPtr is false
			// because the caller keeps ownership of arItems.
			return (nint arItems, int itemCount) =>
			{
				using ValueTypeArray<T> valueTypeArray = new ValueTypeArray<T>(arItems, itemCount, ownsPtr: false);
				return valueTypeArray.ToArray();
			};
		}

		/// <summary>
		/// Tells the base class that bulk reads through GetAllInternal are available here.
		/// </summary>
		protected override bool SupportsGetAll => true;
	}
}
