using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Interop = Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Provides a base class for a generic read-only collection of objects.
	/// </summary>
	public abstract class ObjectReadOnlyCollection : NObjectReadOnlyCollectionBase<object>
	{
		/// <summary>
		/// Creates new instance of <see cref="ObjectReadOnlyCollection"/> class.
		/// </summary>
		/// <param name="owner">Owner of the read only collection.</param>
		protected ObjectReadOnlyCollection(NObject owner)
			: base(owner)
		{
		}

		#region NObjectCollectionBase

		/// <summary>
		/// Gets element from native collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of desired native element.</param>
		/// <returns>Element at the specified <paramref name="index"/> in native collection if operation was successful.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override object GetInternal(int index)
		{
			Interop.HNObject hResult;
			// Any native error throws here, before the handle is wrapped.
			NResult.Check(GetNative(ToHandle(_owner), index, out hResult));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			try
			{
				// From here on nValue owns the handle, so the local is cleared to keep the catch
				// block from disposing it a second time.
				using (var nValue = FromHandle<NValue>(hResult, false))
				{
					hResult = null;
					return NValue.ToObject(nValue);
				}
			}
			catch
			{
				// Reached only if wrapping or conversion failed while the local still held the
				// handle.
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
				// The native side allocates and sizes the array itself, and the count argument is
				// ignored on this path.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// Ownership moves to the wrapper. The finally block releases the array only if
					// that handover did not happen.
					using (var NValueArray = new Interop.ObjectArray(arValues, arValuesCount, true, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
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
				// A buffer of count slots. The native call reports how many it actually filled.
				using (var arValues = new Interop.ObjectArray(count))
				{
					// count now holds the number of elements written, which may be smaller than
					// the buffer if the collection shrank.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, count));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}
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
				// Same native-allocated path as the Array overload.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// The wrapper takes over the array, and the cleared locals make the finally
					// block release nothing after that.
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
					// Only the reported number of filled slots is copied out.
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
			// The native side allocates the array and reports its length.
			NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValueCount));
			try
			{
				// The wrapper owns the native array from here. The finally block frees it only if
				// the wrapper was never built.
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
		/// Gets method that can convert items of the collection to <see cref="T:object[]"/>.
		/// </summary>
		/// <returns>Method used to convert objects.</returns>
		protected sealed override Func<IntPtr, int, IList> GetItemsToList()
		{
			return (arItems, itemCount) =>
			{
				// Both ownership flags are false, so the callback's array stays with the native
				// side. The strings are copied out with ToArray before the wrapper is disposed.
				using (var array = new Interop.ObjectArray(arItems, itemCount, false, false))
				{
					return array.ToArray();
				}
			};
		}

		#endregion
	}
}
