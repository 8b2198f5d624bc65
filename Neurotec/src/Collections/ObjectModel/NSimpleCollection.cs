/*
 * Turns list operations into calls on native hooks that act on the owner's handle. Virtual
 * Supports flags choose between a bulk or by-value native operation and a fallback built from
 * simpler calls. Count and Capacity are asked of the native side on each read, and every native
 * result passes through NResult.Check. The CollectionChanged and PropertyChanged events register
 * callbacks from NSimpleReadOnlyCollectionCallbacks; these rebuild .NET event arguments from
 * native notifications, using the item converter from GetItemsToList.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections;
using System.Collections.Generic;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public abstract class NSimpleCollection<T> : NCollectionBase<T>, INotifyCollectionChanged, INotifyPropertyChanged
	{
		protected abstract void GetAllInternal(Array array, int index, int count);

		protected abstract void GetAllInternal(T[] array, int arrayIndex, int count);

		protected abstract T[] GetAllOutInternal();

		protected abstract void AddPlainInternal(T value);

		protected abstract int AddWithOutIndexInternal(T value);

		protected abstract int RemoveWithOutIndexInternal(T value);

		protected abstract Func<IntPtr, int, IList> GetItemsToList();

		/// <summary>
		/// Supplies the object converter passed to every event callback. The default throws, so
		/// subscribing to either event throws once SupportsCollectionChanged is true, unless this
		/// is overridden.
		/// </summary>
		protected virtual Func<NObject, object> GetObjectToCollection()
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Required, because Count reads through it on every access.
		/// </summary>
		protected abstract int GetCountNative(HNObject handle, out int value);

		protected virtual int GetCapacityNative(HNObject handle, out int value)
		{
			throw new System.NotSupportedException();
		}

		protected virtual int SetCapacityNative(HNObject handle, int value)
		{
			throw new System.NotSupportedException();
		}

		protected abstract int RemoveAtNative(HNObject handle, int index);

		protected virtual int RemoveRangeNative(HNObject handle, int index, int count)
		{
			throw new System.NotSupportedException();
		}

		protected abstract int ClearNative(HNObject handle);

		protected virtual int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
		{
			throw new System.NotSupportedException();
		}

		protected virtual int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Without native add-with-index, the index is Count read before adding; with 3 items, the
		/// new one is reported at index 3.
		/// </summary>
		protected sealed override int AddInternal(T value)
		{
			int index;
			if (SupportsAddWithOutIndex)
			{
				index = AddWithOutIndexInternal(value);
			}
			else
			{
				index = Count;
				AddPlainInternal(value);
			}
			return index;
		}

		protected sealed override int RemoveInternal(T value)
		{
			// Without native remove-by-value, the base class carries out the removal.
			if (!SupportsRemoveByValue)
			{
				return base.RemoveInternal(value);
			}
			return RemoveWithOutIndexInternal(value);
		}

		protected sealed override void RemoveAtInternal(int index)
		{
			NResult.Check(RemoveAtNative(NObject.ToHandle(_owner), index));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected sealed override void RemoveRangeInternal(int index, int count)
		{
			// With native range removal, one native call does the work; otherwise removal is built
			// from Clear or RemoveAt.
			if (SupportsRemoveRange)
			{
				NResult.Check(RemoveRangeNative(NObject.ToHandle(_owner), index, count));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
			else
			{
				// A range that covers the whole collection becomes a single Clear. This check runs
				// before validation, so RemoveRange(0, 0) on an empty collection also calls Clear.
				if (index == 0 && count == Count)
				{
					ClearInternal();
					return;
				}

				// A single item goes straight to RemoveAt, which leaves the index checks to the
				// native side.
				if (count == 1)
				{
					RemoveAtInternal(index);
					return;
				}

				if (index < 0)
				{
					throw new ArgumentOutOfRangeException("index", "index is less than zero");
				}
				if (count < 0)
				{
					throw new ArgumentOutOfRangeException("count", "count is less than zero");
				}
				if (index + count > Count)
				{
					throw new ArgumentException("index plus count is greater than Count");
				}

				var hHandle = NObject.ToHandle(_owner);
				// Removing from the highest index down keeps the lower indexes where they are;
				// index 2 with count 3 removes indexes 4, 3 and 2 in that order.
				for (int i = count - 1; i >= 0; i--)
				{
					NResult.Check(RemoveAtNative(hHandle, index + i));
				}
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		protected sealed override void ClearInternal()
		{
			NResult.Check(ClearNative(NObject.ToHandle(_owner)));
			if (_owner == null)
			{
				GC.KeepAlive(PlainOwner);
			}
		}

		protected NSimpleCollection(NObject owner)
			: base(owner)
		{

		}

		/// <summary>
		/// Either bulk-read flag makes CopyTo use GetAllInternal; only SupportsGetAllOut also lets
		/// ToArray use the array the native side allocates.
		/// </summary>
		protected virtual bool SupportsGetAll
		{
			get
			{
				return false;
			}
		}

		protected virtual bool SupportsGetAllOut
		{
			get
			{
				return false;
			}
		}

		protected virtual bool SupportsAddWithOutIndex
		{
			get
			{
				return false;
			}
		}

		protected virtual bool SupportsRemoveByValue
		{
			get
			{
				return false;
			}
		}

		protected virtual bool SupportsRemoveRange
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// When false, subscribing or unsubscribing to CollectionChanged or PropertyChanged is
		/// ignored, and no handler is ever registered.
		/// </summary>
		protected virtual bool SupportsCollectionChanged
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Read from the native side on every access, never cached.
		/// </summary>
		public sealed override int Count
		{
			get
			{
				int count;
				NResult.Check(GetCountNative(NObject.ToHandle(_owner), out count));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}

				return count;
			}
		}

		/// <summary>
		/// Both accessors throw NotSupportedException unless the capacity hooks are overridden.
		/// </summary>
		public int Capacity
		{
			get
			{
				int capacity;
				NResult.Check(GetCapacityNative(NObject.ToHandle(_owner), out capacity));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}

				return capacity;
			}
			set
			{
				NResult.Check(SetCapacityNative(NObject.ToHandle(_owner), value));
				if (_owner == null)
				{
					GC.KeepAlive(PlainOwner);
				}
			}
		}

		/// <summary>
		/// Without bulk-read support, this falls back to copying item by item in the base class.
		/// Otherwise it repeats the base checks and passes the validated Count to GetAllInternal in
		/// a single call.
		/// </summary>
		public sealed override void CopyTo(Array array, int index)
		{
			if (!SupportsGetAll && !SupportsGetAllOut)
			{
				base.CopyTo(array, index);
				return;
			}

			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (array.Rank != 1)
			{
				throw new RankException("array is multidimensional");
			}

			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}

			var count = Count;
			if (index + count > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than length of the array");
			}

			GetAllInternal(array, index, count);
		}

		public sealed override void CopyTo(T[] array, int arrayIndex)
		{
			if (!SupportsGetAll && !SupportsGetAllOut)
			{
				base.CopyTo(array, arrayIndex);
				return;
			}

			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex", "arrayIndex is less than zero");
			}

			var count = Count;
			if (arrayIndex + count > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than length of the array");
			}

			GetAllInternal(array, arrayIndex, count);
		}

		/// <summary>
		/// Without SupportsGetAllOut, ToArray reads Count and then calls CopyTo, which may still
		/// use GetAllNative when SupportsGetAll is set.
		/// </summary>
		public sealed override T[] ToArray()
		{
			if (!SupportsGetAllOut)
			{
				return base.ToArray();
			}
			return GetAllOutInternal();
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				// The callback carries the owner, the object converter, the item-list converter
				// and the handler. Remove builds a callback from the same arguments and passes it
				// to RemoveCollectionChangedNative.
				using (var hCallback = NTypes.CreateCallback(NSimpleReadOnlyCollectionCallbacks.collectionChangedCallback, _owner, GetObjectToCollection(), GetItemsToList(), value))
				{
					NResult.Check(AddCollectionChangedNative(NObject.ToHandle(_owner), hCallback));
				}
			}
			remove
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				using (var hCallback = NTypes.CreateCallback(NSimpleReadOnlyCollectionCallbacks.collectionChangedCallback, _owner, GetObjectToCollection(), GetItemsToList(), value))
				{
					NResult.Check(RemoveCollectionChangedNative(NObject.ToHandle(_owner), hCallback));
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				// A count change is derived from the collection-change notification alone, so no
				// item converter is needed and null is passed.
				using (var hCallback = NTypes.CreateCallback(NSimpleReadOnlyCollectionCallbacks.collectionChangedToCountChangedCallback, _owner, GetObjectToCollection(), null, value))
				{
					NResult.Check(AddCollectionChangedNative(NObject.ToHandle(_owner), hCallback));
				}
			}
			remove
			{
				if (!SupportsCollectionChanged)
				{
					return;
				}
				using (var hCallback = NTypes.CreateCallback(NSimpleReadOnlyCollectionCallbacks.collectionChangedToCountChangedCallback, _owner, GetObjectToCollection(), null, value))
				{
					NResult.Check(RemoveCollectionChangedNative(NObject.ToHandle(_owner), hCallback));
				}
			}
		}
	}

	internal static class NSimpleReadOnlyCollectionCallbacks
	{
		/// <summary>
		/// Native signature of a collection-change notification; pParam is turned back into the
		/// NTypes.CallbackParam that holds the handler and the converters.
		/// </summary>
		public delegate int NCollectionChangedCallback(IntPtr hObject, NCollectionChangedAction action, int newIndex, IntPtr arNewItems, int newItemCount, int oldIndex, IntPtr arOldItems, int oldItemCount, IntPtr pParam);

		/// <summary>
		/// Held in a static readonly field, so one delegate instance serves every registration and
		/// stays reachable.
		/// </summary>
		public static readonly NCollectionChangedCallback collectionChangedCallback = CollectionChangedCallback;

		private static int CollectionChangedCallback(IntPtr hObject, NCollectionChangedAction action, int newIndex, IntPtr arNewItems, int newItemCount, int oldIndex, IntPtr arOldItems, int oldItemCount, IntPtr pParam)
		{
			try
			{
				var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				var sender = param.GetTarget<NObject>(hObject);
				// A zero array pointer gives a null list; otherwise param.Param, the converter
				// from GetItemsToList, wraps the native items.
				var newItems = arNewItems == IntPtr.Zero ? null : ((Func<IntPtr, int, System.Collections.IList>)param.Param).Invoke(arNewItems, newItemCount);
				// When old and new items share one pointer, the list already converted is reused
				// instead of converting twice.
				var oldItems = arOldItems == arNewItems ? newItems : arOldItems == IntPtr.Zero ? null : ((Func<IntPtr, int, System.Collections.IList>)param.Param).Invoke(arOldItems, oldItemCount);
				NotifyCollectionChangedEventArgs e;
				switch (action)
				{
					case NCollectionChangedAction.Add:
						e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, newIndex);
						break;
					case NCollectionChangedAction.Remove:
						e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems, oldIndex);
						break;
					case NCollectionChangedAction.Replace:
						e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItems, oldItems, newIndex);
						break;
					case NCollectionChangedAction.Move:
						e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, newItems, newIndex, oldIndex);
						break;
					case NCollectionChangedAction.Reset:
						e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
						break;
					// An unknown action throws here, and the catch below turns the exception into
					// an error code.
					default:
						throw new NotImplementedException();
				}
				((NotifyCollectionChangedEventHandler)param.Delegate).Invoke(sender, e);
				return 0;
			}
			catch (Exception ex)
			{
				// No exception leaves the callback: it is recorded with NResult.SetLastError and
				// its code is returned to the native caller, while 0 means success.
				return NResult.SetLastError(ex);
			}
		}

		public static readonly NCollectionChangedCallback collectionChangedToCountChangedCallback = CollectionChangedToCountChangedCallback;

		private static int CollectionChangedToCountChangedCallback(IntPtr hObject, NCollectionChangedAction action, int newIndex, IntPtr arNewItems, int newItemCount, int oldIndex, IntPtr arOldItems, int oldItemCount, IntPtr pParam)
		{
			try
			{
				// Replace and Move leave the item count unchanged, so they raise nothing; any
				// other action raises PropertyChanged for Count.
				if (action != NCollectionChangedAction.Replace && action != NCollectionChangedAction.Move)
				{
					var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
					var sender = param.GetTarget<NObject>(hObject);
					((PropertyChangedEventHandler)param.Delegate).Invoke(sender, new PropertyChangedEventArgs("Count"));
				}
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}
	}
}
