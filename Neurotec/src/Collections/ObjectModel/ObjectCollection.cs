using System;
using System.Collections;
using Interop = Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Provides a base class for a generic array-based collection of objects.
	/// </summary>
	public abstract class ObjectCollection : NObjectCollectionBase<object>
	{
		#region Construction

		/// <summary>
		/// Creates new instance of <see cref="ObjectCollection"/> class.
		/// </summary>
		/// <param name="owner">Owner of the collection.</param>
		protected ObjectCollection(NObject owner)
			: base(owner)
		{
		}

		#endregion

		#region NObjectCollectionBase

		/// <summary>
		/// Gets element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of desired element.</param>
		/// <returns>Element at the specified <paramref name="index"/> if operation was successful.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override object GetInternal(int index)
		{
			Interop.HNObject hResult;
			// A failed native call throws here, before any handle needs cleaning up.
			NResult.Check(GetNative(ToHandle(_owner), index, out hResult));
			if (_owner == null)
			{
				// When _owner is null the owner is reached through PlainOwner, and it is kept
				// alive here until the native call is done.
				GC.KeepAlive(PlainOwner);
			}
			try
			{
				// Once FromHandle has wrapped it, the handle belongs to nValue. Clearing the local
				// afterwards means the catch block disposes the raw handle only if wrapping failed
				// before that point.
				using (var nValue = FromHandle<NValue>(hResult, false))
				{
					hResult = null;
					return NValue.ToObject(nValue);
				}
			}
			catch
			{
				// Non-null only when the handle was never handed to a wrapper, so nothing is
				// disposed twice.
				if (hResult != null)
				{
					hResult.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// Copies array of elements to the specified collection index.
		/// </summary>
		/// <param name="array">A one-dimensional <see cref="Array"/> of elements.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="count">The number of elements to copy.</param>
		/// <exception cref="ArgumentException">
		/// <paramref name="index"/> plus <see cref="NCollectionBase{T}.Count"/> is greater than length of the <paramref name="array"/>.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="array"/> is a <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is less than zero.
		/// </exception>
		/// <exception cref="RankException">
		/// <paramref name="array"/> is multidimensional.
		/// </exception>
		protected sealed override void GetAllInternal(Array array, int index, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arValues;
				int arValuesCount;
				// On this path the native side allocates the array and reports its length, and the
				// count argument is not used.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// The wrapper takes over the native array. The locals are cleared right after,
					// so the finally block releases the array only if the wrapper could not be
					// built.
					using (var NValueArray = new Interop.ObjectArray(arValues, arValuesCount, true, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						// Copies every returned element, so the earlier Count-based size check is
						// the only guard on the destination length.
						NValueArray.CopyTo(array, index);
					}
				}
				finally
				{
					UnrefArray(arValues, arValuesCount);
				}
			}
			else
			{
				// The buffer holds count slots, and the native call reports how many it actually
				// filled.
				using (var arValues = new Interop.ObjectArray(count))
				{
					// count is replaced by the number of elements the native side wrote, which can
					// be fewer than requested if the collection shrank in the meantime.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, count));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}
					// Only the slots that were filled are copied to the destination.
					arValues.CopyTo(array, index, count);
				}
			}
		}

		/// <summary>
		/// Copies array of elements to the specified collection index.
		/// </summary>
		/// <param name="array">A one-dimensional <see cref="T:object[]"/>.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="count">The number of elements to copy.</param>
		/// <exception cref="ArgumentException">
		/// <paramref name="arrayIndex"/> plus <see cref="NCollectionBase{T}.Count"/> is greater than length of the <paramref name="array"/>.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="array"/> is a <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="arrayIndex"/> is less than zero.
		/// </exception>
		protected sealed override void GetAllInternal(object[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arValues;
				int arValuesCount;
				// Same ownership handover as the Array overload: the wrapper owns the native array
				// once it has been built.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					using (var NValueArray = new Interop.ObjectArray(arValues, arValuesCount, true, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						NValueArray.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					UnrefArray(arValues, arValuesCount);
				}
			}
			else
			{
				using (var arValues = new Interop.ObjectArray(count))
				{
					// The count the native side returns is used as the number of valid slots.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, count));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}
					arValues.CopyTo(array, arrayIndex, count);
				}
			}
		}

		/// <summary>
		/// Gets array of all values of collection.
		/// </summary>
		/// <remarks>
		/// This method internally uses <see cref="NObjectCollectionBase{T}.GetAllNative"/> which is quite faster then
		/// <see cref="NCollectionBase{T}.GetInternal"/> method since internal collection is used directly. To use faster version in
		/// comparison method, override <see cref="NCollectionBase{T}.SupportsGetAll"/>, <see cref="NObjectCollectionBase{T}.GetAllNative"/>
		/// and <see cref="NObjectCollectionBase{T}.GetAllInternal"/> in derived class.
		/// </remarks>
		/// <returns>Array of <see cref="object"/> if operation was successful.</returns>
		protected sealed override object[] GetAllOutInternal()
		{
			IntPtr arValues;
			int arValueCount;
			// The native side allocates the array and reports how many elements it holds.
			NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValueCount));
			try
			{
				// The wrapper takes ownership, and clearing the locals leaves the finally block
				// with nothing to release once the handover has happened.
				using (var NValueArray = new Interop.ObjectArray(arValues, arValueCount, true, true))
				{
					arValues = IntPtr.Zero;
					arValueCount = 0;
					return NValueArray.ToArray();
				}
			}
			finally
			{
				UnrefArray(arValues, arValueCount);
			}
		}

		/// <summary>
		/// Sets element value at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of an element.</param>
		/// <param name="value"><see cref="object"/> containing value.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override void SetInternal(int index, object value)
		{
			// The value is converted to a native value that lives only until the native call
			// returns.
			using (var nValue = NValue.FromObject(value))
			{
				NResult.Check(SetNative(ToHandle(_owner), index, ToHandle(nValue)));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		/// <summary>
		/// Add an object to the end of the collection without returning its index.
		/// </summary>
		/// <remarks>
		/// This method is safe and optimized version of <see cref="NCollectionBase{T}.AddWithOutIndexNative"/>, since collection will not
		/// internally convert to index-based collection when method is invoked.
		/// </remarks>
		/// <param name="value"><see cref="object"/> value.</param>
		protected sealed override void AddPlainInternal(object value)
		{
			using (var nValue = NValue.FromObject(value))
			{
				// Uses the add that returns no index.
				NResult.Check(AddNative(ToHandle(_owner), ToHandle(nValue)));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		/// <summary>
		/// Add an object to the end of the collection.
		/// </summary>
		/// <param name="value"><see cref="object"/> value.</param>
		/// <returns>The index of added <paramref name="value"/>.</returns>
		protected sealed override int AddWithOutIndexInternal(object value)
		{
			// The native value is disposed after the call, and the index is returned from inside
			// the using block.
			using (var nValue = NValue.FromObject(value))
			{
				int index;
				NResult.Check(AddWithOutIndexNative(ToHandle(_owner), ToHandle(nValue), out index));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				return index;
			}
		}

		/// <summary>
		/// Inserts an object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param>
		/// <param name="value"><see cref="object"/> to be inserted.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override void InsertInternal(int index, object value)
		{
			using (var nValue = NValue.FromObject(value))
			{
				NResult.Check(InsertNative(ToHandle(_owner), index, ToHandle(nValue)));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		/// <summary>
		/// Remove an object from the collection.
		/// </summary>
		/// <param name="value"><see cref="object"/> value.</param>
		/// <returns>The index of removed <paramref name="value"/>.</returns>
		protected sealed override int RemoveWithOutIndexInternal(object value)
		{
			// Removal is by value. The native side reports the index the value was removed from.
			using (var nValue = NValue.FromObject(value))
			{
				int index;
				NResult.Check(RemoveWithOutIndexNative(ToHandle(_owner), ToHandle(nValue), out index));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				return index;
			}
		}

		/// <summary>
		/// Gets method that can convert items of the collection to <see cref="T:object[]"/>.
		/// </summary>
		/// <returns>Method used to convert objects.</returns>
		protected sealed override Func<IntPtr, int, IList> GetItemsToList()
		{
			// The converter copies items out of a native array it does not own, since the wrapper
			// is created with both ownership flags false. ToArray runs before the wrapper is
			// disposed, so the returned list never refers to native memory.
			return (arItems, itemCount) =>
			{
				using (var array = new Interop.ObjectArray(arItems, itemCount, false, false))
				{
					return array.ToArray();
				}
			};
		}

		#endregion
	}
}
