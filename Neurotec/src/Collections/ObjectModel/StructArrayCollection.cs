using System;
using System.Runtime.InteropServices;
using Interop = Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Provides a base class for a generic array-based collection support two objects types that can be yielded to native collection
	/// in <see cref="T:struct"/> pointer form.
	/// </summary>
	/// <typeparam name="T">The type of base collection <see cref="T:struct"/> yielding objects.</typeparam>
	/// <typeparam name="TBase">The type of elements in base collection.</typeparam>
	public abstract class StructArrayCollection<T, TBase> : NArrayCollectionBase<T, TBase> where T : struct
	{
		#region Properties

		/// <summary>
		/// Gets a value indicating whether <see cref="GetAllNative"/> and <see cref="GetAllInternal(int, Array, int, int)"/> methods are supported
		/// by derived collection class.
		/// </summary>
		protected override bool SupportsGetAll
		{
			get
			{
				// Always true for this class, so the bulk GetAllInternal overloads are used
				// whenever the base class offers them.
				return true;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// When overridden in derived type gets value of <see cref="T:StructArray{T}"/> element at specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The zero-based base collection index associated with <see cref="T:StructArray{T}"/> at specified index.</param>
		/// <param name="index">The zero-based index of desired element.</param>
		/// <param name="value"><see cref="T:struct"/> that receives value.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected abstract int GetNative(Interop.HNObject handle, int baseIndex, int index, out T value);

		/// <summary>
		/// When overridden in derived type copies array of values of <see cref="T:struct"/> collection element at specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The zero-based base collection index associated with <see cref="T:StructArray{T}"/> at specified index.</param>
		/// <param name="arValues">
		/// A pointer to native memory where values must be copied after operation was performed.
		/// </param>
		/// <param name="valuesLength">The number of <see cref="T:struct"/> elements in pointer referenced by <paramref name="arValues"/>.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int GetAllNative(Interop.HNObject handle, int baseIndex, IntPtr arValues, int valuesLength);

		/// <summary>
		/// When overridden in derived type copies array of values of <see cref="T:struct"/> collection element at specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The zero-based base collection index associated with <see cref="T:StructArray{T}"/> at specified index.</param>
		/// <param name="arValues">
		/// A pointer in native memory where values must be copied after operation was performed.
		/// </param>
		/// <param name="valueCount"><see cref="T:struct"/> elements in pointer referenced by <paramref name="arValues"/>.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int GetAllOutNative(Interop.HNObject handle, int baseIndex, out IntPtr arValues, out int valueCount);

		/// <summary>
		/// When overridden in derived type sets <see cref="T:StructArray{T}"/> element value at specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The zero-based base collection index associated with <see cref="T:StructArray{T}"/> at specified index.</param>
		/// <param name="index">The zero-based index of an element.</param>
		/// <param name="value"><see cref="T:struct"/> containing value.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected abstract int SetNative(Interop.HNObject handle, int baseIndex, int index, [In] ref T value);

		/// <summary>
		/// When overridden in derived type add an object to the end of <see cref="T:StructArray{T}"/> collection and associate added
		/// element with <paramref name="baseIndex"/>.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The base collection index to associate with <paramref name="value"/>.</param>
		/// <param name="value"><see cref="T:struct"/> value.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>;
		/// or index is negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected abstract int AddNative(Interop.HNObject handle, int baseIndex, [In] ref T value);

		/// <summary>
		/// When overridden in derived type add an object to the end of <see cref="T:StructArray{T}"/> collection.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The base collection index to associate with <paramref name="value"/>.</param>
		/// <param name="value"><see cref="T:struct"/> value.</param>
		/// <param name="index">The index of added <paramref name="value"/> is returned in this variable.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>;
		/// or index is negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected abstract int AddWithOutIndexNative(Interop.HNObject handle, int baseIndex, [In] ref T value, out int index);

		/// <summary>
		/// When overridden in derived type inserts an object into <see cref="T:StructArray{T}"/> collection at the specified index.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The base collection index to associate with <paramref name="value"/>.</param>
		/// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param>
		/// <param name="value"><see cref="T:struct"/> to be inserted.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>;
		/// or index is negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected abstract int InsertNative(Interop.HNObject handle, int baseIndex, int index, [In] ref T value);

		/// <summary>
		/// When overridden in derived type remove an object from <see cref="T:StructArray{T}"/> collection.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="baseIndex">The base collection index to associate with <paramref name="value"/>.</param>
		/// <param name="value"><see cref="T:struct"/> value.</param>
		/// <param name="index">The index of removed <paramref name="value"/> is returned in this variable.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>;
		/// or index is negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected abstract int RemoveWithOutIndexNative(Interop.HNObject handle, int baseIndex, [In] ref T value, out int index);

		#endregion

		#region Construction

		/// <summary>
		/// Creates new instance of <see cref="StructArrayCollection{T, TBase}"/> class.
		/// </summary>
		/// <param name="owner">Owner of the collection.</param>
		/// <param name="baseCollection">The collection that will be used to synchronise the <see cref="StructArrayCollection{T, TBase}"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="baseCollection"/> is a <c>null</c>.
		/// </exception>
		protected StructArrayCollection(NObject owner, NCollectionBase<TBase> baseCollection)
			: base(owner, baseCollection)
		{
		}

		#endregion

		#region NArrayCollectionBase

		/// <summary>
		/// Gets element from array at associated with base collection index.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with index.</param>
		/// <param name="index">The zero-based index of element in array.</param>
		/// <returns><see cref="T:struct"/> representing element at the specified <paramref name="index"/> if operation was successful.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>;
		/// or <paramref name="index"/> is negative but -<paramref name="baseIndex"/>-2 could not find associated index in
		/// <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override T GetInternal(int baseIndex, int index)
		{
			T result;
			// The struct is returned by value straight from the native call, so there is no handle
			// to release afterwards.
			NResult.Check(GetNative(ToHandle(_owner), baseIndex, index, out result));
			if (_owner == null)
			{
				// When _owner is null, PlainOwner holds the owner, so it is kept alive until the
				// native call has returned.
				GC.KeepAlive(PlainOwner);
			}
			return result;
		}

		/// <summary>
		/// Copies array of elements to the specified collection index.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with index.</param>
		/// <param name="array">A one-dimensional <see cref="Array"/> of elements.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="count">The number of elements to copy.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="arrayIndex"/> plus <paramref name="count"/> is greater than length of the <paramref name="array"/>.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="array"/> is a <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="arrayIndex"/> is less than zero.
		/// </exception>
		/// <exception cref="RankException">
		/// <paramref name="array"/> is multidimensional.
		/// </exception>
		protected sealed override void GetAllInternal(int baseIndex, Array array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arValues;
				int arValuesCount;
				// The native side allocates a block of structs for the element at baseIndex and
				// reports its length. The count argument is ignored on this path.
				NResult.Check(GetAllOutNative(ToHandle(_owner), baseIndex, out arValues, out arValuesCount));
				try
				{
					// The wrapper takes over the block. The cleared locals make the finally block
					// free it only if the wrapper could not be built.
					using (var valueArray = new Interop.ValueTypeArray<T>(arValues, arValuesCount, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						valueArray.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					// The elements are plain values, so freeing the block itself is all the
					// cleanup this path does.
					NCore.Free(arValues);
				}
			}
			else
			{
				// Managed buffer of count structs that the native call fills.
				using (var arValues = new Interop.ValueTypeArray<T>(count))
				{
					// count becomes the number of structs written for baseIndex, which may be
					// fewer than requested.
					count = NResult.Check(GetAllNative(ToHandle(_owner), baseIndex, arValues.Ptr, arValues.Length));
					if (_owner == null)
					{
						GC.KeepAlive(PlainOwner);
					}
					{
						// Only the structs that were filled are copied to the destination.
						arValues.CopyTo(array, arrayIndex, count);
					}
				}
			}
		}

		/// <summary>
		/// Copies array of elements to the specified collection index.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with index.</param>
		/// <param name="array">A one-dimensional <see cref="T:T[]"/>.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="count">The number of elements to copy.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="arrayIndex"/> plus <paramref name="count"/> is greater than length of the <paramref name="array"/>.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="array"/> is a <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="arrayIndex"/> is less than zero.
		/// </exception>
		protected sealed override void GetAllInternal(int baseIndex, T[] array, int arrayIndex, int count)
		{
			if (SupportsGetAllOut)
			{
				IntPtr arValues;
				int arValuesCount;
				// Same native-allocated path as the Array overload, taken for the element at
				// baseIndex.
				NResult.Check(GetAllOutNative(ToHandle(_owner), baseIndex, out arValues, out arValuesCount));
				try
				{
					// The wrapper owns the native block from here. The finally block frees it only
					// if the handover failed.
					using (var valueArray = new Interop.ValueTypeArray<T>(arValues, arValuesCount, true))
					{
						arValues = IntPtr.Zero;
						arValuesCount = 0;
						valueArray.CopyTo(array, arrayIndex);
					}
				}
				finally
				{
					NCore.Free(arValues);
				}
			}
			else
			{
				// The wrapper is built over the caller's array from arrayIndex for count elements.
				// No copy step follows, so the native call's output reaches the array only through
				// this wrapper.
				using (var arValues = new Interop.ValueTypeArray<T>(array, arrayIndex, count))
				{
					// The count the native call returns is not used here, unlike the Array
					// overload.
					NResult.Check(GetAllNative(ToHandle(_owner), baseIndex, arValues.Ptr, arValues.Length));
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
		/// <param name="baseIndex">The zero-based base collection index associated with index.</param>
		/// <remarks>
		/// This method internally uses <see cref="GetAllOutNative"/> which is quite faster then
		/// <see cref="GetInternal"/> method since internal collection is used directly.
		/// </remarks>
		/// <returns>Array of <see cref="T:T[]"/> if operation was successful.</returns>
		protected sealed override T[] GetAllOutInternal(int baseIndex)
		{
			IntPtr arValues;
			int arValuesCount;
			// The native side allocates the block for baseIndex and reports how many structs it
			// holds.
			NResult.Check(GetAllOutNative(ToHandle(_owner), baseIndex, out arValues, out arValuesCount));
			try
			{
				// The wrapper takes over the block, and clearing the locals keeps the finally
				// block from freeing it a second time.
				using (var valueArray = new Interop.ValueTypeArray<T>(arValues, arValuesCount, true))
				{
					arValues = IntPtr.Zero;
					arValuesCount = 0;
					return valueArray.ToArray();
				}
			}
			finally
			{
				// Frees the block only if the wrapper never took it over.
				NCore.Free(arValues);
			}
		}

		/// <summary>
		/// Sets element value at the specified index.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with <see cref="T:KeyCollection{T}"/> at specified index.</param>
		/// <param name="index">The zero-based index of an element.</param>
		/// <param name="value"><see cref="T:struct"/> containing value.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>;
		/// or <paramref name="index"/> is negative but -<paramref name="baseIndex"/>-2 could not find associated index in
		/// <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than or equal to <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override void SetInternal(int baseIndex, int index, T value)
		{
			// value is passed by reference, but it is this method's own copy of the struct, so the
			// caller's value is never changed.
			NResult.Check(SetNative(ToHandle(_owner), baseIndex, index, ref value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		/// <summary>
		/// Add an object to the end of the collection without returning its index.
		/// </summary>
		/// <remarks>
		/// This method is safe and optimized version of <see cref="AddWithOutIndexNative"/>, since collection will not
		/// internally convert to index-based collection when method is invoked.
		/// </remarks>
		/// <param name="baseIndex">The zero-based base collection index associated with <paramref name="value"/>.</param>
		/// <param name="value"><see cref="T:T"/> value.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>; or index is
		/// negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected sealed override void AddPlainInternal(int baseIndex, T value)
		{
			// Adds value under baseIndex through the add that returns no index.
			NResult.Check(AddNative(ToHandle(_owner), baseIndex, ref value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		/// <summary>
		/// Add an object to the end of the collection.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with <paramref name="value"/>.</param>
		/// <param name="value"><see cref="T:T"/> value.</param>
		/// <returns>The index of added <paramref name="value"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>; or index is
		/// negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected sealed override int AddWithOutIndexInternal(int baseIndex, T value)
		{
			int index;
			// The native side reports the index the struct was added at, within the element at
			// baseIndex.
			NResult.Check(AddWithOutIndexNative(ToHandle(_owner), baseIndex, ref value, out index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		/// <summary>
		/// Inserts an object into the collection at the specified index.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with <paramref name="value"/>.</param>
		/// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param>
		/// <param name="value"><see cref="T:T"/> to be inserted.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>; or index is
		/// negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is greater than <see cref="NCollectionBase{T}.Count"/> or less than zero.
		/// </exception>
		protected sealed override void InsertInternal(int baseIndex, int index, T value)
		{
			// index is checked on the native side. A failure throws here, before the owner is kept
			// alive.
			NResult.Check(InsertNative(ToHandle(_owner), baseIndex, index, ref value));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		/// <summary>
		/// Remove an object from the collection.
		/// </summary>
		/// <param name="baseIndex">The zero-based base collection index associated with <paramref name="value"/>.</param>
		/// <param name="value"><see cref="T:T"/> value.</param>
		/// <returns>The index of removed <paramref name="value"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="baseIndex"/> is negative or could not find associated index in <see cref="T:KeyCollection{T}"/>; or index is
		/// negative but -<paramref name="baseIndex"/>-2 could not find associated index in <see cref="T:KeyCollection{T}"/>.
		/// </exception>
		protected sealed override int RemoveWithOutIndexInternal(int baseIndex, T value)
		{
			int index;
			// Removal is by value within the element at baseIndex. The native side reports the
			// removed index.
			NResult.Check(RemoveWithOutIndexNative(ToHandle(_owner), baseIndex, ref value, out index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
			return index;
		}

		#endregion
	}
}
