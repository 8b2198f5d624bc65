using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using Interop = Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Provides a base class for a read-only collection of items.
	/// </summary>
	/// <typeparam name="T">The type of elements.</typeparam>
	public abstract class NSimpleReadOnlyCollection<T> : NReadOnlyCollectionBase<T>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		#region Methods

		/// <summary>
		/// When overridden in derived type copies array of elements to the specified array index.
		/// </summary>
		/// <param name="array">A one-dimensional <see cref="Array"/> of elements.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="count">The number of elements to copy.</param>
		protected abstract void GetAllInternal(Array array, int index, int count);

		/// <summary>
		/// When overridden in derived type copies array of elements to the specified array index.
		/// </summary>
		/// <param name="array">A one-dimensional array of elements.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="count">The number of elements to copy.</param>
		protected abstract void GetAllInternal(T[] array, int arrayIndex, int count);

		/// <summary>
		/// When overridden in derived type gets array of all values of collection.
		/// </summary>
		/// <returns>Array of all elements.</returns>
		protected abstract T[] GetAllOutInternal();

		/// <summary>
		/// When overridden in derived type gets method that can convert native items of the collection to a list.
		/// </summary>
		/// <returns>Method used to convert items.</returns>
		protected abstract Func<IntPtr, int, IList> GetItemsToList();

		/// <summary>
		/// When overridden in derived type gets method that returns the collection of the specified owner.
		/// </summary>
		/// <returns>Method used to get the collection.</returns>
		protected virtual Func<NObject, object> GetObjectToCollection()
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// When overridden in derived type gets the number of elements in the collection.
		/// </summary>
		/// <param name="handle">Collection handle.</param>
		/// <param name="value">The number of elements is returned in this variable.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected abstract int GetCountNative(Interop.HNObject handle, out int value);

		/// <summary>
		/// When overridden in derived type adds a collection changed callback.
		/// </summary>
		/// <param name="hObject">Owner handle.</param>
		/// <param name="hCallback">Callback handle.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected virtual int AddCollectionChangedNative(Interop.HNObject hObject, Interop.HNCallback hCallback)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// When overridden in derived type removes a collection changed callback.
		/// </summary>
		/// <param name="hObject">Owner handle.</param>
		/// <param name="hCallback">Callback handle.</param>
		/// <returns>
		/// Zero(<see cref="NResult.Success"/>) if operation is successful or other error code in case of error.
		/// </returns>
		protected virtual int RemoveCollectionChangedNative(Interop.HNObject hObject, Interop.HNCallback hCallback)
		{
			throw new System.NotSupportedException();
		}

		#endregion

		#region Construction

		/// <summary>
		/// Creates new instance of <see cref="NSimpleReadOnlyCollection{T}"/> class.
		/// </summary>
		/// <param name="owner">Owner of the collection.</param>
		protected NSimpleReadOnlyCollection(NObject owner)
			: base(owner)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value indicating whether <see cref="GetAllInternal(Array, int, int)"/> methods are
		/// supported by derived collection class.
		/// </summary>
		protected virtual bool SupportsGetAll
		{
			// Derived classes override this to return true once they implement both GetAllInternal
			// overloads; while it stays false, CopyTo copies through the base class.
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="GetAllOutInternal"/> method is supported
		/// by derived collection class.
		/// </summary>
		protected virtual bool SupportsGetAllOut
		{
			// When this returns true, ToArray and the GetAllInternal overloads in derived classes
			// take the bulk copy path, which uses GetAllOutNative.
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="CollectionChanged"/> and <see cref="PropertyChanged"/> events are
		/// supported by derived collection class.
		/// </summary>
		protected virtual bool SupportsCollectionChanged
		{
			// While this returns false, adding or removing CollectionChanged and PropertyChanged
			// handlers does nothing, and no handler is ever raised.
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		/// <remarks>
		/// This method will query native source for item count even if <see cref="SupportsCollectionChanged"/> is supported.
		/// </remarks>
		/// <returns>The number of elements contained in the collection.</returns>
		public sealed override int Count
		{
			get
			{
				int result;
				// The count always comes from the native collection and is never cached, so two
				// reads in a row can differ if native code changes the collection in between.
				NResult.Check(GetCountNative(ToHandle(_owner), out result));
				// Keeps the owner reachable until the native call has returned, so it cannot be
				// collected while its handle is still in use.
				GC.KeepAlive(PlainOwner);
				return result;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies array of items of the specified type into specified collection index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> of items.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="array"/> is a <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is less than zero.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="index"/> plus <see cref="NReadOnlyCollectionBase{T}.Count"/> is greater than length of the <paramref name="array"/>.
		/// </exception>
		/// <exception cref="RankException">
		/// <paramref name="array"/> is multidimensional.
		/// </exception>
		public sealed override void CopyTo(Array array, int index)
		{
			// With neither bulk path supported, the base class does the copy and its own argument
			// checks apply.
			if (!SupportsGetAll && !SupportsGetAllOut)
			{
				base.CopyTo(array, index);
				return;
			}
			if (array == null)
			{
				throw new ArgumentNullException(nameof(array));
			}
			if (array.Rank != 1)
			{
				throw new RankException("array is multidimensional");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(index), "index is less than zero");
			}
			// Count is read once and passed on, so the size check and the copy use the same number
			// even if the native collection changes afterwards.
			int count = Count;
			// Example: with index 3, Count 5 and an array of length 7, 3 + 5 = 8 is greater than
			// 7, so this throws before any native call is made.
			if (index + count > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than length of the array");
			}
			// The derived class copies exactly count elements starting at index.
			GetAllInternal(array, index, count);
		}

		/// <summary>
		/// Copies array of items of the specified type into specified collection index.
		/// </summary>
		/// <param name="array"><see cref="Array"/> of items.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="array"/> is a <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="arrayIndex"/> is less than zero.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="arrayIndex"/> plus <see cref="NReadOnlyCollectionBase{T}.Count"/> is greater than length of the <paramref name="array"/>.
		/// </exception>
		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			// Same fallback as the Array overload. A typed array cannot be multidimensional, so no
			// rank check is needed here.
			if (!SupportsGetAll && !SupportsGetAllOut)
			{
				base.CopyTo(array, arrayIndex);
				return;
			}
			if (array == null)
			{
				throw new ArgumentNullException(nameof(array));
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(arrayIndex), "arrayIndex is less than zero");
			}
			// Read once so the bounds check and the copy agree on the element count.
			int count = Count;
			if (arrayIndex + count > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}
			GetAllInternal(array, arrayIndex, count);
		}

		/// <summary>
		/// Copies all collection elements to a new array.
		/// </summary>
		/// <returns>An array containing all elements of the collection.</returns>
		public sealed override T[] ToArray()
		{
			// Without GetAllOut support, the base class builds the array, which may read the items
			// one at a time.
			if (!SupportsGetAllOut)
			{
				return base.ToArray();
			}
			return GetAllOutInternal();
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the collection changes.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				// When change notification is not supported, the handler is dropped without error
				// and will never be raised.
				if (!SupportsCollectionChanged)
				{
					return;
				}
				// The callback wraps the handler together with the owner, the owner-to-collection
				// lookup and the item converter. It is disposed once registration returns.
				using (var callback = NTypes.CreateCallback(NSimpleReadOnlyCollectionCallbacks.collectionChangedCallback, _owner, GetObjectToCollection(),
					this.GetItemsToList(), value))
				{
					NResult.Check(AddCollectionChangedNative(ToHandle(_owner), callback));
				}
			}

			// Removal builds a callback from the same arguments as add, so the same delegate has
			// to be passed here to unregister it.
			remove
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				using (var callback = NTypes.CreateCallback(NSimpleReadOnlyCollectionCallbacks.collectionChangedCallback, _owner,
					GetObjectToCollection(), this.GetItemsToList(), value))
				{
					NResult.Check(RemoveCollectionChangedNative(ToHandle(_owner), callback));
				}
			}
		}

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		/// <remarks>
		/// This collection only notifies attached handlers of collection count changes.
		/// </remarks>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				// Uses the count-change adapter on the same native collection-changed source. No
				// item converter is passed, so changed items are never turned into lists.
				using (var callback = NTypes.CreateCallback(
					NSimpleReadOnlyCollectionCallbacks.collectionChangedToCountChangedCallback, _owner,
					GetObjectToCollection(), null, value))
				{
					NResult.Check(AddCollectionChangedNative(ToHandle(_owner), callback));
				}
			}
			remove
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				// Built from the same arguments as the matching add, so the delegate must be the
				// one that was added.
				using (var callback = NTypes.CreateCallback(
					NSimpleReadOnlyCollectionCallbacks.collectionChangedToCountChangedCallback, _owner,
					GetObjectToCollection(), null, value))
				{
					NResult.Check(RemoveCollectionChangedNative(ToHandle(_owner), callback));
				}
			}
		}

		#endregion
	}
}
