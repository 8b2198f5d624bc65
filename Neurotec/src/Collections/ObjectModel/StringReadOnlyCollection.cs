using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Interop = Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Provides a base class for a generic read-only collection of string objects.
	/// </summary>
	public abstract class StringReadOnlyCollection : NSimpleReadOnlyCollection<string>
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
		/// <paramref name="index"/> is greater than or equal to <see cref="NSimpleReadOnlyCollection{T}.Count"/> or less than zero.
		/// </exception>
		protected abstract int GetNative(Interop.HNObject handle, int index, out Interop.HNString hValue);

		/// <summary>
		/// When overridden in derived type copies array of values of collection elements.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="arhValues">
		/// A one-dimensional <see cref="UIntPtr"/> that must contain array of pointers to <see cref="Interop.HNString"/> after
		/// operation was performed.
		/// </param>
		/// <param name="valuesLength">The size of <paramref name="arhValues"/> array.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int GetAllNative(Interop.HNObject handle, IntPtr arhValues, int valuesLength);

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

		#endregion

		#region Construction

		/// <summary>
		/// Creates new instance of <see cref="StringReadOnlyCollection"/> class.
		/// </summary>
		/// <param name="owner">Owner of the collection.</param>
		protected StringReadOnlyCollection(NObject owner)
			: base(owner)
		{
		}

		#endregion

		#region NObjectCollectionBase

		/// <summary>
		/// Gets element from native collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of desired native element.</param>
		/// <returns>Element at the specified <paramref name="index"/> in native collection if operation was successful.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override string GetInternal(int index)
		{
			Interop.HNString hResult;
			// Any native error throws here, before the handle is wrapped.
			NResult.Check(GetNative(ToHandle(_owner), index, out hResult));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			// The string handle is released after conversion, even if the conversion throws.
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
				// The native side allocates the array, and the count argument is not used on this
				// path.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// The wrapper takes ownership. The finally block frees the strings only if the
					// wrapper was never built.
					using (var array2 = new Interop.StringArray(arValues, arValuesCount, true, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						array2.CopyTo(array, index);
					}
				}
				finally
				{
					NTypes.FreeStringArray(arValues, arValuesCount);
				}
			}
			else
			{
				// The buffer's own length is passed to the native side as its capacity.
				using (var arValues = new Interop.StringArray(count))
				{
					// count becomes the number of strings the native side actually wrote.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, arValues.Length));
					arValues.CopyTo(array, index, count);
					// The owner stays alive until the copy from the native buffer has finished.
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
				// Same native-allocated path as the Array overload.
				NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
				try
				{
					// The strings belong to the wrapper once it has been built, and the cleared
					// locals leave the finally block nothing to free.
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
					// The capacity is the buffer's length, and the return value is the number of
					// strings filled.
					count = NResult.Check(GetAllNative(ToHandle(_owner), arValues.Ptr, arValues.Length));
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
		/// This method internally uses <see cref="GetAllOutNative"/> which is quite faster then
		/// <see cref="GetInternal"/> method since internal collection is used directly.
		/// </remarks>
		/// <returns>Array of <see cref="string"/> if operation was successful.</returns>
		protected sealed override string[] GetAllOutInternal()
		{
			IntPtr arValues;
			int arValuesCount;
			// The native side allocates the array and reports its length.
			NResult.Check(GetAllOutNative(ToHandle(_owner), out arValues, out arValuesCount));
			try
			{
				// The wrapper takes over the strings. The finally block frees them only if that
				// handover failed.
				using (var array = new Interop.StringArray(arValues, arValuesCount, true, true))
				{
					arValues = IntPtr.Zero;
					arValuesCount = 0;
					return array.ToArray();
				}
			}
			finally
			{
				NTypes.FreeStringArray(arValues, arValuesCount);
			}
		}

		/// <summary>
		/// Gets method that can convert items of the collection to <see cref="T:string[]"/>.
		/// </summary>
		/// <returns>Method used to convert values.</returns>
		protected sealed override Func<IntPtr, int, IList> GetItemsToList()
		{
			return (arItems, itemCount) =>
			{
				// Both ownership flags are false, so the array stays with the native side. The
				// strings are copied out before the wrapper is disposed.
				using (var array = new Interop.StringArray(arItems, itemCount, false, false))
				{
					return array.ToArray();
				}
			};
		}

		#endregion
	}
}
