/*
 * Wraps a native collection handle as generic and non-generic lists and as a source of
 * collection-change events. Every single item crosses into native code as a temporary NValue, and
 * each range crosses as an ObjectArray or NArray, each disposed right after the call; every native
 * result code goes through NResult.Check. Mutating methods bump a private version counter that the
 * nested enumerator captures and re-checks, so an edit made through this instance during
 * enumeration makes the next MoveNext throw. Change notifications come back from native code
 * through one static callback that the static constructor registers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	/// <summary>
	/// Instances come only from the factory registered in the static constructor, because the
	/// handle-taking constructor is private.
	/// </summary>
	public sealed class NCollection : NObjectPart, ICollection<object>, IList<object>, IList, ICollection, INotifyCollectionChanged
	{
		/// <summary>
		/// Matches the native change-callback signature: new and old items arrive as raw handle
		/// arrays with their counts, and pParam carries the packed handler and target.
		/// </summary>
		private delegate int NCollectionCollectionChangedCallback(
			IntPtr hObject,
			NCollectionChangedAction action,
			int newIndex,
			IntPtr arhNewItems,
			int newItemCount,
			int oldIndex,
			IntPtr arhOldItems,
			int oldItemCount,
			IntPtr pParam);

		/// <summary>
		/// Holds the marshaled delegate in a static field so it is not garbage-collected while
		/// native code may still call it.
		/// </summary>
		private static readonly NCollectionCollectionChangedCallback collectionChangedCallback;

		[DllImport("NCore")]
		private static extern int NCollectionChangedActionTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCollectionCollectionChangedCallbackTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCollectionTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCollectionIsReadOnly(HNObject hCollection, out bool value);

		[DllImport("NCore")]
		private static extern int NCollectionGetCount(HNObject hCollection, out int value);

		[DllImport("NCore")]
		private static extern int NCollectionGetCapacity(HNObject hCollection, out int value);

		[DllImport("NCore")]
		private static extern int NCollectionSetCapacity(HNObject hCollection, int value);

		[DllImport("NCore")]
		private static extern int NCollectionGetN(HNObject hCollection, int index, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCollectionToArrayN(HNObject hCollection, out IntPtr arhValues, out int valueCount);

		[DllImport("NCore")]
		private static extern int NCollectionToItemArray(HNObject hCollection, out HNObject hValues);

		[DllImport("NCore")]
		private static extern int NCollectionSetN(HNObject hCollection, int index, HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCollectionAddN(HNObject hCollection, HNObject hValue, out int index);

		[DllImport("NCore")]
		private static extern int NCollectionAddRangeN(HNObject hCollection, IntPtr arhValues, int valueCount, out int index);

		[DllImport("NCore")]
		private static extern int NCollectionAddItemRange(HNObject hCollection, HNObject hValues, out int index);

		[DllImport("NCore")]
		private static extern int NCollectionInsertN(HNObject hCollection, int index, HNObject hValue);

		[DllImport("NCore")]
		private static extern int NCollectionInsertRangeN(HNObject hCollection, int index, IntPtr arhValues, int valueCount);

		[DllImport("NCore")]
		private static extern int NCollectionInsertItemRange(HNObject hCollection, int index, HNObject hValues);

		[DllImport("NCore")]
		private static extern int NCollectionRemoveN(HNObject hCollection, HNObject hValue, out int index);

		[DllImport("NCore")]
		private static extern int NCollectionRemoveAt(HNObject hCollection, int index);

		[DllImport("NCore")]
		private static extern int NCollectionRemoveRange(HNObject hCollection, int startIndex, int count);

		[DllImport("NCore")]
		private static extern int NCollectionClear(HNObject hCollection);

		[DllImport("NCore")]
		private static extern int NCollectionIndexOfN(HNObject hCollection, HNObject hValue, out int result);

		[DllImport("NCore")]
		private static extern int NCollectionContainsN(HNObject hCollection, HNObject hValue, out bool result);

		[DllImport("NCore")]
		private static extern int NCollectionAddCollectionChanged(HNObject hCollection, HNCallback hCallback);

		[DllImport("NCore")]
		private static extern int NCollectionRemoveCollectionChanged(HNObject hCollection, HNCallback hCallback);

		/// <summary>
		/// Rebuilds the event target and handler from pParam, wraps both native item arrays, and
		/// maps the native action onto a NotifyCollectionChangedEventArgs before invoking the
		/// handler.
		/// </summary>
		private static int CollectionChangedCallback(
			IntPtr hObject,
			NCollectionChangedAction action,
			int newIndex,
			IntPtr arhNewItems,
			int newItemCount,
			int oldIndex,
			IntPtr arhOldItems,
			int oldItemCount,
			IntPtr pParam)
		{
			// Any exception, including an unknown action, is turned into an error code by
			// NResult.SetLastError, so no managed exception escapes into the native caller.
			try
			{
				var callbackParam = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				var target = callbackParam.GetTarget<NObject>(hObject);
				using (var newItems = new ObjectArray(arhNewItems, newItemCount, false, false))
				using (var oldItems = new ObjectArray(arhOldItems, oldItemCount, false, false))
				{
					NotifyCollectionChangedEventArgs args;
					switch (action)
					{
						case NCollectionChangedAction.Add:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems.ToArray(), newIndex);
							break;
						case NCollectionChangedAction.Remove:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems.ToArray(), oldIndex);
							break;
						case NCollectionChangedAction.Replace:
							// Replace reports both the new and the old items at newIndex; oldIndex
							// is not used in this case.
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newItems.ToArray(), oldItems.ToArray(), newIndex);
							break;
						case NCollectionChangedAction.Move:
							// Move passes newIndex first and oldIndex second, following the
							// argument order of the framework constructor.
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, newItems.ToArray(), newIndex, oldIndex);
							break;
						case NCollectionChangedAction.Reset:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
							break;
						default:
							throw new NotImplementedException();
					}

					((NotifyCollectionChangedEventHandler)callbackParam.Delegate).Invoke(target, args);
				}
				// Zero signals success to the native caller.
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		/// <summary>
		/// Registers three native types with NTypeMap. The callback type is tied to the shared
		/// static delegate, and the collection type gets a factory that calls the private
		/// constructor.
		/// </summary>
		static NCollection()
		{
			collectionChangedCallback = new NCollectionCollectionChangedCallback(CollectionChangedCallback);
			NTypeMap.Add(NCollectionChangedActionTypeOf, typeof(NCollectionChangedAction));
			NTypeMap.Add(NCollectionCollectionChangedCallbackTypeOf, typeof(NotifyCollectionChangedEventHandler), collectionChangedCallback);
			NTypeMap.Add(NCollectionTypeOf, typeof(NCollection), h => new NCollection(h));
		}

		/// <summary>
		/// Raised by Touch after each mutation made through this wrapper and compared by
		/// Enumerator; the Capacity setter does not raise it.
		/// </summary>
		private int _version;

		public static NType NCollectionChangedActionNativeType
		{
			get { return NObject.GetObject<NType>(NCollectionChangedActionTypeOf, true); }
		}

		public static NType NCollectionCollectionChangedCallbackNativeType
		{
			get { return NObject.GetObject<NType>(NCollectionCollectionChangedCallbackTypeOf, true); }
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NCollectionTypeOf, true); }
		}

		private void Touch()
		{
			_version++;
		}

		/// <summary>
		/// The empty body is enough, because calling any static member runs the static constructor
		/// first and so completes the type registration.
		/// </summary>
		internal static void EnsureRegistered() { }

		private NCollection(HNObject handle)
			: base(handle)
		{
		}

		#region IList<object> Members

		/// <summary>
		/// Converts the item into a temporary NValue for the native lookup and disposes it when the
		/// call returns.
		/// </summary>
		public int IndexOf(object item)
		{
			using (var tmpItem = NValue.FromObject(item))
			{
				int index;
				NResult.Check(NCollectionIndexOfN(SafeHandle, NObject.ToHandle(tmpItem), out index));
				return index;
			}
		}

		public void Insert(int index, object item)
		{
			using (var tmpItem = NValue.FromObject(item))
			{
				NResult.Check(NCollectionInsertN(SafeHandle, index, NObject.ToHandle(tmpItem)));
				Touch();
			}
		}

		/// <summary>
		/// Packs the objects into an ObjectArray of handles; the overload below accepts a typed
		/// Array and goes through NArray instead.
		/// </summary>
		public void InsertRange(int index, object[] items)
		{
			using (var array = new ObjectArray(items))
			{
				NResult.Check(NCollectionInsertRangeN(SafeHandle, index, array.Ptr, array.Length));
				Touch();
			}
		}

		public void InsertRange(int index, Array items)
		{
			using (NArray narray = NArray.FromArray(items))
			{
				NResult.Check(NCollectionInsertItemRange(SafeHandle, index, NObject.ToHandle(narray)));
				Touch();
			}
		}

		public void RemoveAt(int index)
		{
			NResult.Check(NCollectionRemoveAt(SafeHandle, index));
			Touch();
		}

		public void RemoveRange(int startIndex, int count)
		{
			NResult.Check(NCollectionRemoveRange(SafeHandle, startIndex, count));
			Touch();
		}

		#endregion

		#region ICollection<object> Members

		/// <summary>
		/// Returns the index reported by native code and bumps the version only when that index is
		/// not -1.
		/// </summary>
		public int Add(object item)
		{
			using (var tmpItem = NValue.FromObject(item))
			{
				int result;
				NResult.Check(NCollectionAddN(SafeHandle, NObject.ToHandle(tmpItem), out result));
				if (result != -1)
				{
					Touch();
				}
				return result;
			}
		}

		public int AddRange(object[] items)
		{
			using (var array = new ObjectArray(items))
			{
				int result;
				NResult.Check(NCollectionAddRangeN(SafeHandle, array.Ptr, array.Length, out result));
				if (result != -1)
				{
					Touch();
				}
				return result;
			}
		}

		public int AddRange(Array items)
		{
			using (NArray narray = NArray.FromArray(items))
			{
				int result;
				NResult.Check(NCollectionAddItemRange(SafeHandle, NObject.ToHandle(narray), out result));
				if (result != -1)
				{
					Touch();
				}
				return result;
			}
		}

		public void Clear()
		{
			NResult.Check(NCollectionClear(SafeHandle));
			Touch();
		}

		public bool Contains(object item)
		{
			using (var tmpItem = NValue.FromObject(item))
			{
				bool result;
				NResult.Check(NCollectionContainsN(SafeHandle, NObject.ToHandle(tmpItem), out result));
				return result;
			}
		}

		/// <summary>
		/// Copies from a ToArray snapshot. The checked addition makes an overflowing arrayIndex
		/// throw OverflowException instead of slipping past the bound check; for example,
		/// arrayIndex 2 with 3 items and a length-4 array gives 5 &gt; 4, which throws
		/// ArgumentException.
		/// </summary>
		public void CopyTo(object[] array, int arrayIndex)
		{
			if (array == null)
				throw new ArgumentNullException(nameof(array));
			if (arrayIndex < 0)
				throw new ArgumentOutOfRangeException(nameof(arrayIndex), "arrayIndex is less than zero");
			var tmp = ToArray();
			if (checked(arrayIndex + tmp.Length) > array.Length)
				throw new ArgumentException("arrayIndex plus Count is greater than array length");
			for (var i = 0; i < tmp.Length; i++)
			{
				array[arrayIndex + i] = tmp[i];
			}
		}

		/// <summary>
		/// Uses the typed ToItemArray snapshot, and Array.SetValue applies the destination array's
		/// element-type rules on each store.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException(nameof(array));
			if (index < 0)
				throw new ArgumentOutOfRangeException(nameof(index), "index is less than zero");
			var tmp = ToItemArray();
			if (checked(index + tmp.Length) > array.Length)
				throw new ArgumentException("index plus Count is greater than array length");
			for (var i = 0; i < tmp.Length; i++)
			{
				array.SetValue(tmp.GetValue(i), index + i);
			}
		}

		public int Remove(object item)
		{
			using (var tmpItem = NValue.FromObject(item))
			{
				int result;
				NResult.Check(NCollectionRemoveN(SafeHandle, NObject.ToHandle(tmpItem), out result));
				if (result != -1)
				{
					Touch();
				}
				return result;
			}
		}

		/// <summary>
		/// Ownership of the returned handle array passes to the ObjectArray wrapper.
		/// </summary>
		public object[] ToArray()
		{
			IntPtr arhValue;
			int count;
			NResult.Check(NCollectionToArrayN(SafeHandle, out arhValue, out count));
			try
			{
				using (var array = new ObjectArray(arhValue, count))
				{
					// Zeroing these after wrapping keeps the catch block from releasing handles
					// the wrapper now owns; if the wrapper constructor itself throws, the catch
					// releases the raw array.
					arhValue = IntPtr.Zero;
					count = 0;
					return array.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arhValue, count);
				throw;
			}
		}

		/// <summary>
		/// Uses the same ownership hand-off as ToArray, with a single NArray handle in place of a
		/// handle array.
		/// </summary>
		public Array ToItemArray()
		{
			HNObject hValue;
			NResult.Check(NCollectionToItemArray(SafeHandle, out hValue));
			try
			{
				using (var narray = NObject.FromHandle<NArray>(hValue))
				{
					// Clearing the local means the catch block's null-conditional Dispose skips a
					// handle that the NArray now owns.
					hValue = null;
					return NArray.ToArray(narray);
				}
			}
			catch
			{
				hValue?.Dispose();
				throw;
			}
		}

		#endregion

		#region IEnumerable<object> Members

		public IEnumerator<object> GetEnumerator()
		{
			return new Enumerator(this);
		}

		#endregion

		#region ICollection<object> Members

		/// <summary>
		/// Reads the native read-only flag on each access; nothing is cached.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				bool value;
				NResult.Check(NCollectionIsReadOnly(SafeHandle, out value));
				return value;
			}
		}

		public int Count
		{
			get
			{
				int value;
				NResult.Check(NCollectionGetCount(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Changing capacity does not call Touch, so it does not invalidate running enumerators.
		/// </summary>
		public int Capacity
		{
			get
			{
				int value;
				NResult.Check(NCollectionGetCapacity(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NCollectionSetCapacity(SafeHandle, value));
			}
		}

		/// <summary>
		/// The getter wraps the native handle in an NValue, clears the local so the catch block
		/// will not dispose it again, and converts the NValue back to a managed object.
		/// </summary>
		public object this[int index]
		{
			get
			{
				HNObject hValue;
				NResult.Check(NCollectionGetN(SafeHandle, index, out hValue));
				try
				{
					using (var tmpValue = NObject.FromHandle<NValue>(hValue))
					{
						hValue = null;
						return NValue.ToObject(tmpValue);
					}
				}
				catch
				{
					hValue?.Dispose();
					throw;
				}
			}
			set
			{
				using (var tmpValue = NValue.FromObject(value))
				{
					NResult.Check(NCollectionSetN(SafeHandle, index, NObject.ToHandle(tmpValue)));
					Touch();
				}
			}
		}

		#endregion

		#region INotifyCollectionChanged Members

		/// <summary>
		/// Each accessor builds a callback handle from the shared static delegate, this collection
		/// and the given handler, passes it to native code, and disposes the local handle
		/// afterwards.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				using (var hCallback = NTypes.CreateCallback(collectionChangedCallback, this, value))
				{
					NResult.Check(NCollectionAddCollectionChanged(SafeHandle, hCallback));
				}
			}
			remove
			{
				using (var hCallback = NTypes.CreateCallback(collectionChangedCallback, this, value))
				{
					NResult.Check(NCollectionRemoveCollectionChanged(SafeHandle, hCallback));
				}
			}
		}

		#endregion

		#region IList Members

		/// <summary>
		/// A read-only collection is reported as fixed-size as well.
		/// </summary>
		bool IList.IsFixedSize
		{
			get { return IsReadOnly; }
		}

		void IList.Remove(object value)
		{
			Remove(value);
		}

		#endregion

		#region ICollection<object> Members

		void ICollection<object>.Add(object item)
		{
			Add(item);
		}

		/// <summary>
		/// Maps the native -1 "not found" index to false.
		/// </summary>
		bool ICollection<object>.Remove(object item)
		{
			return Remove(item) != -1;
		}

		#endregion

		#region ICollection Members

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}
		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region Nested classes

		/// <summary>
		/// Captures the count and version once at creation; each item is read through the indexer
		/// only when MoveNext reaches it.
		/// </summary>
		[Serializable]
		private struct Enumerator : IEnumerator<object>
		{
			private readonly NCollection _collection;
			private int _index;
			private readonly int _count;
			private object _current;
			private readonly int _version;

			public Enumerator(NCollection collection)
			{
				_collection = collection;
				_index = -1;
				_count = collection.Count;
				_current = null;
				_version = collection._version;
			}

			void IDisposable.Dispose()
			{
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			/// <summary>
			/// The index moves from -1 up to _count and then stays there. With a count of 2,
			/// successive calls give true for index 0, true for index 1, and false from then on.
			/// </summary>
			public bool MoveNext()
			{
				if (_collection._version != _version)
					throw new InvalidOperationException();
				if (_index != _count)
					_index++;
				if (_index != _count)
				{
					_current = _collection[_index];
					return true;
				}
				return false;
			}

			public void Reset()
			{
				if (_collection._version != _version)
					throw new InvalidOperationException();
				_index = -1;
			}

			public object Current
			{
				get
				{
					// Current throws before the first MoveNext and after enumeration has passed
					// the last item.
					if (_index == -1 || _index == _count)
						throw new InvalidOperationException();
					return _current;
				}
			}
		}
		#endregion
	}
}
