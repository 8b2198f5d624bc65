using System;
using System.Collections;
using Interop = Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Provides a base class for a generic array-based collection of <see cref="T:string"/> objects.
	/// </summary>
	public abstract class StringCollection : NSimpleCollection<string>
	{
		#region Methods

		/// <summary>
		/// When overridden in derived type gets value of collection element at specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="index">The zero-based index of desired element.</param>
		/// <param name="hValue"><see cref="Interop.HNString"/> that receives value.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected abstract int GetNative(Interop.HNObject handle, int index, out Interop.HNString hValue);

		/// <summary>
		/// When overridden in derived type copies array of values of collection elements.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="arValues">
		/// A one-dimensional <see cref="UIntPtr"/> that must contain array of pointers to <see cref="Interop.HNString"/> after
		/// operation was performed.
		/// </param>
		/// <param name="valuesLength">The size of <paramref name="arValues"/> array.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int GetAllNative(Interop.HNObject handle, IntPtr arValues, int valuesLength);

		/// <summary>
		/// When overridden in derived type copies array of values of collection elements.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="arhValues">
		/// A pointer to an array of pointers to <see cref="Interop.HNString"/> after operation was performed.
		/// </param>
		/// <param name="valueCount">Number of values in the array is returned in this variable.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int GetAllOutNative(Interop.HNObject handle, out IntPtr arhValues, out int valueCount);

		/// <summary>
		/// When overridden in derived type sets collection element at specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="index">The zero-based index of an element.</param>
		/// <param name="hValue"><see cref="Interop.HNString"/> containing value.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected abstract int SetNative(Interop.HNObject handle, int index, Interop.HNString hValue);

		/// <summary>
		/// When overridden in derived type add an object to the end of the collection without returning its index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="hValue"><see cref="Interop.HNString"/> value.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int AddNative(Interop.HNObject handle, Interop.HNString hValue);

		/// <summary>
		/// When overridden in derived type add an object to the end of the collection.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="hValue"><see cref="Interop.HNString"/> value.</param>
		/// <param name="index">The index of added <paramref name="hValue"/> is returned in this variable.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int AddWithOutIndexNative(Interop.HNObject handle, Interop.HNString hValue, out int index);

		/// <summary>
		/// When overridden in derived type inserts an object into the collection at the specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="index">The zero-based index at which <paramref name="hValue"/> should be inserted.</param>
		/// <param name="hValue"><see cref="Interop.HNString"/> to be inserted.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected abstract int InsertNative(Interop.HNObject handle, int index, Interop.HNString hValue);

		/// <summary>
		/// When overridden in derived type remove an object from the collection.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="hValue"><see cref="Interop.HNString"/> value.</param>
		/// <param name="index">The index of removed <paramref name="hValue"/> is returned in this variable.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int RemoveWithOutIndexNative(Interop.HNObject handle, Interop.HNString hValue, out int index);

		#endregion

		#region Construction

		/// <summary>
		/// Creates new instance of <see cref="StringCollection"/> class.
		/// </summary>
		/// <param name="owner">Owner of the collection.</param>
		protected StringCollection(NObject owner)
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
		protected sealed override string GetInternal(int index)
		{
			Interop.HNString hResult;
			// A failed native call throws here, before there is any string handle to release.
			NResult.Check(GetNative(ToHandle(_owner), index, out hResult));
			if (_owner == null)
			{
				// When _owner is null, PlainOwner holds the owner, so it is kept alive through the
				// native call.
				GC.KeepAlive(PlainOwner);
			}
			// The string handle is released after it has been converted, whether or not the
			// conversion throws.
			using (hResult)
			{
				return hResult.ToString();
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
				// On this path the native side allocates the string array and reports its length,
				// and the count argument is not used.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// The wrapper takes over the strings. The locals are cleared right after, so
					// the finally block frees them only if the wrapper could not be built.
					using (var array2 = new Interop.StringArray(arValues, arValuesCount, true, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						array2.CopyTo(array, index);
					}
				}
				finally
				{
					// Frees the native strings only if the wrapper never took them over.
					NTypes.FreeStringArray(arValues, arValuesCount);
				}
			}
			else
			{
				// The buffer's own length is passed as its capacity, so the native side cannot be
				// told there is more room than was allocated.
				using (var arValues = new Interop.StringArray(count))
				{
					// count becomes the number of strings actually written, which may be fewer
					// than requested.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, arValues.Length));
					// Copies only the strings that were filled in.
					arValues.CopyTo(array, index, count);
					// The owner is kept alive until the copy from the native buffer has finished.
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}
				}
			}
		}

		/// <summary>
		/// Copies array of elements to the specified collection index.
		/// </summary>
		/// <param name="array">A one-dimensional <see cref="T:string[]"/>.</param>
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
		protected sealed override void GetAllInternal(string[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arValues;
				int arValuesCount;
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// Same handover as the Array overload: the wrapper owns the native strings
					// once it has been built.
					using (var array2 = new Interop.StringArray(arValues, arValuesCount, true, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						array2.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					NTypes.FreeStringArray(arValues, arValuesCount);
				}
			}
			else
			{
				using (var arValues = new Interop.StringArray(count))
				{
					// The capacity passed is the buffer's own length, and the return value is the
					// number of strings filled.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, arValues.Length));
					// Only the filled strings reach the destination.
					arValues.CopyTo(array, arrayIndex, count);
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}
				}
			}
		}

		/// <summary>
		/// Gets array of all values of collection.
		/// </summary>
		/// <remarks>
		/// This method internally uses <see cref="NSimpleCollection{T}.GetAllNative"/> which is quite faster then
		/// <see cref="NCollectionBase{T}.GetInternal"/> method since internal collection is used directly. To use faster version in
		/// comparison method, override <see cref="NCollectionBase{T}.SupportsGetAll"/>, <see cref="NSimpleCollection{T}.GetAllNative"/>
		/// and <see cref="NSimpleCollection{T}.GetAllInternal"/> in derived class.
		/// </remarks>
		/// <returns>Array of <see cref="string"/> if operation was successful.</returns>
		protected sealed override string[] GetAllOutInternal()
		{
			IntPtr arValues;
			int arValuesCount;
			// The native side allocates the array and reports how many strings it holds.
			NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
			try
			{
				// Ownership moves to the wrapper. Clearing the locals keeps the finally block from
				// freeing the strings a second time.
				using (var array = new Interop.StringArray(arValues, arValuesCount, true, true))
				{
					arValues = IntPtr.Zero;
					arValuesCount = 0;
					return array.ToArray();
				}
			}
			finally
			{
				// Frees the strings only if they were never handed to the wrapper.
				NTypes.FreeStringArray(arValues, arValuesCount);
			}
		}

		/// <summary>
		/// Sets element value at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of an element.</param>
		/// <param name="value"><see cref="string"/> containing value.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override void SetInternal(int index, string value)
		{
			// The string is wrapped in a native string that lives only until the native call
			// returns.
			using (var NValue = new Interop.NStringWrapper(value))
			{
				// The wrapper is passed as an HNString handle. The native collection receives that
				// handle and does not refer to the managed string itself.
				NResult.Check(SetNative(ToHandle(_owner), index, (Interop.HNString)NValue));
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
		/// <param name="value"><see cref="string"/> value.</param>
		protected sealed override void AddPlainInternal(string value)
		{
			// The native string wrapper lives until the add call returns.
			using (var NValue = new Interop.NStringWrapper(value))
			{
				NResult.Check(AddNative(ToHandle(_owner), (Interop.HNString)NValue));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		/// <summary>
		/// Add an object to the end of the collection.
		/// </summary>
		/// <param name="value"><see cref="string"/> value.</param>
		/// <returns>The index of added <paramref name="value"/>.</returns>
		protected sealed override int AddWithOutIndexInternal(string value)
		{
			int index;
			// index is declared outside the using block so it can be returned after the wrapper
			// has been disposed.
			using (var NValue = new Interop.NStringWrapper(value))
			{
				NResult.Check(AddWithOutIndexNative(ToHandle(_owner), (Interop.HNString)NValue, out index));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			return index;
		}

		/// <summary>
		/// Inserts an object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param>
		/// <param name="value"><see cref="string"/> to be inserted.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override void InsertInternal(int index, string value)
		{
			using (var NValue = new Interop.NStringWrapper(value))
			{
				NResult.Check(InsertNative(ToHandle(_owner), index, (Interop.HNString)NValue));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		/// <summary>
		/// Remove an object from the collection.
		/// </summary>
		/// <param name="value"><see cref="string"/> value.</param>
		/// <returns>The index of removed <paramref name="value"/>.</returns>
		protected sealed override int RemoveWithOutIndexInternal(string value)
		{
			// Removal is by value. The native side reports the index the string was removed from.
			using (var NValue = new Interop.NStringWrapper(value))
			{
				int index;
				NResult.Check(RemoveWithOutIndexNative(ToHandle(_owner), (Interop.HNString)NValue, out index));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
				return index;
			}
		}

		/// <summary>
		/// Gets method that can convert items of the collection to <see cref="T:string[]"/>.
		/// </summary>
		/// <returns>Method used to convert values.</returns>
		protected sealed override Func<IntPtr, int, IList> GetItemsToList()
		{
			// The converter reads strings from a native array it does not own, since both
			// ownership flags are false. ToArray copies them out before the wrapper is disposed.
			return (arItems, itemCount) =>
			{
				using (var array = new Interop.StringArray(arItems, itemCount, false, false))
				{
					return array.ToArray();
				}
			};
		}

		#endregion
	}
}
