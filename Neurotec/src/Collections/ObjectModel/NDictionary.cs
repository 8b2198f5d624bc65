/*
 * Wraps a native dictionary that is held by a handle and exposes it through the generic and
 * non-generic dictionary and list interfaces. Each key, value or pair is turned into an NValue or
 * NKeyValuePair_ for one native call, and each handle the native side returns is owned by a
 * wrapper before it is converted back. Only the mutating methods call Touch, which bumps _version.
 * The enumerators and the Keys and Values views compare against _version to detect changes made
 * during enumeration. Native change notifications come back through one static callback, which
 * rebuilds NotifyCollectionChangedEventArgs and invokes the subscribed handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Collections.ObjectModel
{
	public sealed class NDictionary : NObjectPart, IDictionary<object, object>, IList<KeyValuePair<object, object>>, IDictionary, IList, INotifyCollectionChanged
	{
		/// <summary>
		/// The one delegate instance used for both type registration and event subscription;
		/// holding it in a static field keeps it reachable while native code may still call it.
		/// </summary>
		private static readonly NDictionaryCollectionChangedCallback collectionChangedCallback = CollectionChangedCallback;

		#region Native Methods

		[DllImport("NCore", EntryPoint = "NDictionaryCollectionChangedCallbackTypeOf")]
		private static extern int NDictionaryCollectionChangedCallbackTypeOf(out HNObject hValue);

		[DllImport("NCore", EntryPoint = "NDictionaryTypeOf")]
		private static extern int NDictionaryTypeOf(out HNObject hValue);

		[DllImport("NCore", EntryPoint = "NDictionaryIsReadOnly")]
		private static extern int NDictionaryIsReadOnly(HNObject hDictionary, out bool value);

		[DllImport("NCore", EntryPoint = "NDictionaryGetCount")]
		private static extern int NDictionaryGetCount(HNObject hDictionary, out int value);

		[DllImport("NCore", EntryPoint = "NDictionaryGetAtN")]
		private static extern int NDictionaryGetAtN(HNObject hDictionary, int index, out NKeyValuePair_ item);

		[DllImport("NCore", EntryPoint = "NDictionaryGetItemAt")]
		private static extern int NDictionaryGetItemAt(HNObject hDictionary, int index, out HNObject hItem);

		[DllImport("NCore", EntryPoint = "NDictionaryToArrayN")]
		private static extern int NDictionaryToArrayN(HNObject hDictionary, out IntPtr arItems, out int itemCount);

		[DllImport("NCore", EntryPoint = "NDictionaryToItemArray")]
		private static extern int NDictionaryToItemArray(HNObject hDictionary, out HNObject hItems);

		[DllImport("NCore", EntryPoint = "NDictionaryGetKeyN")]
		private static extern int NDictionaryGetKeyN(HNObject hDictionary, int index, out HNObject hKey);

		[DllImport("NCore", EntryPoint = "NDictionaryGetKeysN")]
		private static extern int NDictionaryGetKeysN(HNObject hDictionary, out IntPtr arhKeys, out int keyCount);

		[DllImport("NCore", EntryPoint = "NDictionaryToKeyArray")]
		private static extern int NDictionaryToKeyArray(HNObject hDictionary, out HNObject hKeys);

		[DllImport("NCore", EntryPoint = "NDictionaryGetValueN")]
		private static extern int NDictionaryGetValueN(HNObject hDictionary, int index, out HNObject hValue);

		[DllImport("NCore", EntryPoint = "NDictionaryGetValuesN")]
		private static extern int NDictionaryGetValuesN(HNObject hDictionary, out IntPtr arhValues, out int valueCount);

		[DllImport("NCore", EntryPoint = "NDictionaryToValueArray")]
		private static extern int NDictionaryToValueArray(HNObject hDictionary, out HNObject hValues);

		[DllImport("NCore", EntryPoint = "NDictionaryAddPairN")]
		private static extern int NDictionaryAddPairN(HNObject hDictionary, [In] ref NKeyValuePair_ item);

		[DllImport("NCore", EntryPoint = "NDictionaryAddItemPair")]
		private static extern int NDictionaryAddItemPair(HNObject hDictionary, HNObject hItem);

		[DllImport("NCore", EntryPoint = "NDictionaryRemoveAt")]
		private static extern int NDictionaryRemoveAt(HNObject hDictionary, int index);

		[DllImport("NCore", EntryPoint = "NDictionaryClear")]
		private static extern int NDictionaryClear(HNObject hDictionary);

		[DllImport("NCore", EntryPoint = "NDictionaryContainsN")]
		private static extern int NDictionaryContainsN(HNObject hDictionary, HNObject hKey, out bool result);

		[DllImport("NCore", EntryPoint = "NDictionaryGetN")]
		private static extern int NDictionaryGetN(HNObject hDictionary, HNObject hKey, out HNObject hValue);

		[DllImport("NCore", EntryPoint = "NDictionaryTryGetN")]
		private static extern int NDictionaryTryGetN(HNObject hDictionary, HNObject hKey, out HNObject hValue, out bool result);

		[DllImport("NCore", EntryPoint = "NDictionaryAddN")]
		private static extern int NDictionaryAddN(HNObject hDictionary, HNObject hKey, HNObject hValue);

		[DllImport("NCore", EntryPoint = "NDictionarySetN")]
		private static extern int NDictionarySetN(HNObject hDictionary, HNObject hKey, HNObject hValue);

		[DllImport("NCore", EntryPoint = "NDictionaryRemoveN")]
		private static extern int NDictionaryRemoveN(HNObject hDictionary, HNObject hKey, out bool result);

		[DllImport("NCore", EntryPoint = "NDictionaryAddCollectionChanged")]
		private static extern int NDictionaryAddCollectionChanged(HNObject hDictionary, HNCallback hCallback);

		[DllImport("NCore", EntryPoint = "NDictionaryRemoveCollectionChanged")]
		private static extern int NDictionaryRemoveCollectionChanged(HNObject hDictionary, HNCallback hCallback);

		#endregion

		/// <summary>
		/// Mirrors the native callback signature; new and old items arrive as a pointer plus a
		/// count, not as managed arrays.
		/// </summary>
		private delegate int NDictionaryCollectionChangedCallback(IntPtr hObject, NCollectionChangedAction action, int newIndex, IntPtr arNewItems, int newItemCount, int oldIndex, IntPtr arOldItems, int oldItemCount, IntPtr pParam);

		/// <summary>
		/// Registers the callback type and the dictionary type with NTypeMap, so native handles of
		/// this type are wrapped through the private constructor.
		/// </summary>
		static NDictionary()
		{
			NCollection.EnsureRegistered();
			NTypeMap.Add(NDictionaryCollectionChangedCallbackTypeOf, typeof(NotifyCollectionChangedEventHandler), collectionChangedCallback);
			NTypeMap.Add(NDictionaryTypeOf, typeof(NDictionary), h => new NDictionary(h));
		}

		/// <summary>
		/// Recovers the handler and the target object from pParam, converts the native item arrays
		/// to key/value pairs and raises the event. Any exception, including one thrown by the
		/// handler, is turned into a return code by NResult.SetLastError rather than crossing into
		/// native code; 0 means success.
		/// </summary>
		private static int CollectionChangedCallback(IntPtr hObject, NCollectionChangedAction action, int newIndex, IntPtr arNewItems, int newItemCount, int oldIndex, IntPtr arOldItems, int oldItemCount, IntPtr pParam)
		{
			try
			{
				NTypes.CallbackParam callbackParam = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				object o = callbackParam.GetTarget<NObject>(hObject);
				using (DisposableValueTypeArray<KeyValuePair<object, object>, NKeyValuePair_> newArray = new DisposableValueTypeArray<KeyValuePair<object, object>, NKeyValuePair_>(NKeyValuePair_.ToStruct, NKeyValuePair_.Dispose, arNewItems, newItemCount, false, false))
				using (DisposableValueTypeArray<KeyValuePair<object, object>, NKeyValuePair_> oldArray = new DisposableValueTypeArray<KeyValuePair<object, object>, NKeyValuePair_>(NKeyValuePair_.ToStruct, NKeyValuePair_.Dispose, arOldItems, oldItemCount, false, false))
				{
					NotifyCollectionChangedEventArgs args;
					switch (action)
					{
						// Add reports the new items at newIndex, and Remove reports the old items
						// at oldIndex.
						case NCollectionChangedAction.Add:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newArray.ToArray(), newIndex);
							break;
						case NCollectionChangedAction.Remove:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldArray.ToArray(), oldIndex);
							break;
						// Replace passes both the new and the old items, positioned at newIndex.
						case NCollectionChangedAction.Replace:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, newArray.ToArray(), oldArray.ToArray(), newIndex);
							break;
						// Move passes the new items with newIndex as the destination and oldIndex
						// as the source.
						case NCollectionChangedAction.Move:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, newArray.ToArray(), newIndex, oldIndex);
							break;
						case NCollectionChangedAction.Reset:
							args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
							break;
						// An unknown action throws here, and the catch below turns that into an
						// error result.
						default:
							throw new NotSupportedException();
					}
					((NotifyCollectionChangedEventHandler)callbackParam.Delegate)(o, args);
				}
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		#region Version

		/// <summary>
		/// Called only after a successful native mutation, so a failed call leaves running
		/// enumerators valid.
		/// </summary>
		private void Touch()
		{
			_version++;
		}

		#endregion

		/// <summary>
		/// Starts at 0 and is compared only for equality, so its absolute value has no meaning.
		/// </summary>
		private int _version;

		public static NType NDictionaryCollectionChangedCallbackNativeType
		{
			get { return NObject.GetObject<NType>(NDictionaryCollectionChangedCallbackTypeOf, true); }
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NDictionaryTypeOf, true); }
		}

		/// <summary>
		/// Reached only through the NTypeMap factory; Keys and Values are created once and stay
		/// tied to this instance for its lifetime.
		/// </summary>
		private NDictionary(HNObject handle)
			: base(handle)
		{
			Keys = new KeyCollection(this);
			Values = new ValueCollection(this);
		}

		/// <summary>
		/// Gets the item stored at an index as a plain object. Once FromHandle succeeds, the NValue
		/// owns the handle, so the local is nulled to keep the catch from disposing it a second
		/// time; if FromHandle throws, the catch releases the raw handle itself.
		/// </summary>
		public object GetItemAt(int index)
		{
			HNObject hItem;
			NResult.Check(NDictionaryGetItemAt(SafeHandle, index, out hItem));
			try
			{
				using (NValue value = NObject.FromHandle<NValue>(hItem))
				{
					hItem = null;
					return NValue.ToObject(value);
				}
			}
			catch
			{
				if (hItem != null)
				{
					hItem.Dispose();
				}
				throw;
			}

		}

		/// <summary>
		/// Passes the whole item as a single NValue, and the native side forms the pair from it;
		/// IList.Add uses the KeyValuePair overload instead.
		/// </summary>
		public void Add(object item)
		{
			using (NValue value = NValue.FromObject(item))
			{
				NResult.Check(NDictionaryAddItemPair(SafeHandle, NObject.ToHandle(value)));
				Touch();
			}
		}

		/// <summary>
		/// The marshalled pair is disposed in finally, whether the native add succeeds or fails.
		/// </summary>
		public void Add(KeyValuePair<object, object> item)
		{
			NKeyValuePair_ _item;
			NKeyValuePair_.Create(item, out _item);
			try
			{
				NResult.Check(NDictionaryAddPairN(SafeHandle, ref _item));
				Touch();
			}
			finally
			{
				NKeyValuePair_.Dispose(ref _item);
			}
		}

		/// <summary>
		/// Touch runs only after NResult.Check has returned.
		/// </summary>
		public void RemoveAt(int index)
		{
			NResult.Check(NDictionaryRemoveAt(SafeHandle, index));
			Touch();
		}

		public void Clear()
		{
			NResult.Check(NDictionaryClear(SafeHandle));
			Touch();
		}

		/// <summary>
		/// Both the key and the value are wrapped as NValue objects only for the duration of the
		/// native call.
		/// </summary>
		public void Add(object key, object value)
		{
			using (NValue _key = NValue.FromObject(key))
			using (NValue _value = NValue.FromObject(value))
			{
				NResult.Check(NDictionaryAddN(SafeHandle, NObject.ToHandle(_key), NObject.ToHandle(_value)));
				Touch();
			}
		}

		/// <summary>
		/// Does not call Touch, because a lookup does not change the version.
		/// </summary>
		public bool ContainsKey(object key)
		{
			using (NValue _key = NValue.FromObject(key))
			{
				bool result;
				NResult.Check(NDictionaryContainsN(SafeHandle, NObject.ToHandle(_key), out result));
				return result;
			}
		}

		/// <summary>
		/// Touch runs only when the native side reports that a key was actually removed, so
		/// removing a missing key leaves enumerators valid.
		/// </summary>
		public bool Remove(object key)
		{
			using (NValue _key = NValue.FromObject(key))
			{
				bool result;
				NResult.Check(NDictionaryRemoveN(SafeHandle, NObject.ToHandle(_key), out result));
				if (result)
				{
					Touch();
				}
				return result;
			}
		}

		/// <summary>
		/// The out value is converted from whatever handle the native side returned, whether or not
		/// the key was found, and uses the same ownership pattern as GetItemAt.
		/// </summary>
		public bool TryGetValue(object key, out object value)
		{
			using (NValue _key = NValue.FromObject(key))
			{
				HNObject hValue;
				bool result;
				NResult.Check(NDictionaryTryGetN(SafeHandle, NObject.ToHandle(_key), out hValue, out result));
				try
				{
					using (NValue _value = NObject.FromHandle<NValue>(hValue))
					{
						hValue = null;
						value = NValue.ToObject(_value);
						return result;
					}
				}
				catch
				{
					if (hValue != null)
					{
						hValue.Dispose();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Copies a snapshot taken by ToArray. The checked addition makes an overflowing index
		/// throw OverflowException. For example, with an array of length 5, index 3 and 3 items, 3
		/// + 3 = 6 &gt; 5 throws ArgumentException, while index 5 with an empty dictionary is
		/// allowed.
		/// </summary>
		public void CopyTo(KeyValuePair<object, object>[] array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}

			KeyValuePair<object, object>[] _array = ToArray();
			if (checked(index + (_array.Length)) > array.Length)
			{
				throw new ArgumentException("arrayIndex plus Count is greater than array length");
			}

			for (int i = 0; i < _array.Length; i++)
			{
				array[index + i] = _array[i];
			}
		}

		/// <summary>
		/// Copies through ToItemArray, whose element type comes from NArray.ToArray, and
		/// Array.SetValue throws if those elements do not fit the destination array's type.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (index < 0)
			{
				throw new ArgumentOutOfRangeException("index", "index is less than zero");
			}

			Array _array = ToItemArray();
			if (checked(index + _array.Length) > array.Length)
			{
				throw new ArgumentException("index plus Count is greater than array length");
			}

			for (int i = 0; i < _array.Length; i++)
			{
				array.SetValue(_array.GetValue(i), index + i);
			}
		}

		/// <summary>
		/// Ownership of the native buffer passes to DisposableValueTypeArray; the locals are
		/// cleared so the catch releases the buffer with UnrefArray only if wrapping fails first.
		/// </summary>
		public KeyValuePair<object, object>[] ToArray()
		{
			IntPtr arItems;
			int itemCount;
			NResult.Check(NDictionaryToArrayN(SafeHandle, out arItems, out itemCount));
			try
			{
				using (DisposableValueTypeArray<KeyValuePair<object, object>, NKeyValuePair_> valueArray = new DisposableValueTypeArray<KeyValuePair<object, object>, NKeyValuePair_>(NKeyValuePair_.ToStruct, NKeyValuePair_.Dispose, arItems, itemCount))
				{
					arItems = IntPtr.Zero;
					itemCount = 0;
					return valueArray.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arItems, itemCount);
				throw;
			}
		}

		/// <summary>
		/// Fetches all pairs as one native array object and converts it to a managed Array, using
		/// the same handle hand-off as GetItemAt.
		/// </summary>
		public Array ToItemArray()
		{
			HNObject hItems;
			NResult.Check(NDictionaryToItemArray(SafeHandle, out hItems));
			try
			{
				using (NArray items = NObject.FromHandle<NArray>(hItems))
				{
					hItems = null;
					return NArray.ToArray(items);
				}
			}
			catch
			{
				if (hItems != null)
				{
					hItems.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// Returns a boxed Enumerator that reads pairs by index, one native call per item.
		/// </summary>
		public IEnumerator<KeyValuePair<object, object>> GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Queried from native code on each read and never cached; IDictionary.IsFixedSize and
		/// IList.IsFixedSize report the same value.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				bool value;
				NResult.Check(NDictionaryIsReadOnly(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Read from native code on each call; the enumerators capture it only once, when they are
		/// created.
		/// </summary>
		public int Count
		{
			get
			{
				int value;
				NResult.Check(NDictionaryGetCount(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Lookup by key. The getter uses the same handle hand-off as GetItemAt, and the setter
		/// uses a native set call, then calls Touch.
		/// </summary>
		public object this[object key]
		{
			get
			{
				using (NValue _key = NValue.FromObject(key))
				{
					HNObject hValue;
					NResult.Check(NDictionaryGetN(SafeHandle, NObject.ToHandle(_key), out hValue));
					try
					{
						using (NValue value = NObject.FromHandle<NValue>(hValue))
						{
							hValue = null;
							return NValue.ToObject(value);
						}
					}
					catch
					{
						if (hValue != null)
						{
							hValue.Dispose();
						}
						throw;
					}
				}
			}
			set
			{
				using (NValue _key = NValue.FromObject(key))
				using (NValue _value = NValue.FromObject(value))
				{
					NResult.Check(NDictionarySetN(SafeHandle, NObject.ToHandle(_key), NObject.ToHandle(_value)));
					Touch();
				}
			}
		}

		/// <summary>
		/// Read access by position, used by both enumerators; the native pair struct is disposed
		/// after conversion, even if conversion throws.
		/// </summary>
		public KeyValuePair<object, object> this[int index]
		{
			get
			{
				NKeyValuePair_ value;
				NResult.Check(NDictionaryGetAtN(SafeHandle, index, out value));
				try
				{
					return NKeyValuePair_.ToStruct(ref value);
				}
				finally
				{
					NKeyValuePair_.Dispose(ref value);
				}
			}
		}

		public KeyCollection Keys { get; private set; }

		public ValueCollection Values { get; private set; }

		/// <summary>
		/// Each add and each remove builds a fresh callback handle from the static delegate, this
		/// instance and the handler, and disposes the handle after the native call; matching a
		/// remove to its add is left to the native side.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				using (HNCallback hCallback = NTypes.CreateCallback(collectionChangedCallback, this, value))
				{
					NResult.Check(NDictionaryAddCollectionChanged(SafeHandle, hCallback));
				}
			}
			remove
			{
				using (HNCallback hCallback = NTypes.CreateCallback(collectionChangedCallback, this, value))
				{
					NResult.Check(NDictionaryRemoveCollectionChanged(SafeHandle, hCallback));
				}
			}
		}

		ICollection<object> IDictionary<object, object>.Keys
		{
			get { return Keys; }
		}

		ICollection<object> IDictionary<object, object>.Values
		{
			get { return Values; }
		}

		bool IDictionary.Contains(object key)
		{
			return ContainsKey(key);
		}

		void IDictionary.Remove(object key)
		{
			Remove(key);
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return new DictionaryEnumerator(this);
		}

		ICollection IDictionary.Keys
		{
			get { return Keys; }
		}

		ICollection IDictionary.Values
		{
			get { return Values; }
		}

		/// <summary>
		/// Treated as fixed size exactly when read-only.
		/// </summary>
		bool IDictionary.IsFixedSize
		{
			get { return IsReadOnly; }
		}

		/// <summary>
		/// Operations that search for or insert a pair at a position are not supported and throw.
		/// </summary>
		int IList<KeyValuePair<object, object>>.IndexOf(KeyValuePair<object, object> item)
		{
			throw new NotSupportedException();
		}

		void IList<KeyValuePair<object, object>>.Insert(int index, KeyValuePair<object, object> item)
		{
			throw new NotSupportedException();
		}

		KeyValuePair<object, object> IList<KeyValuePair<object, object>>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		bool IList.Contains(object value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Unboxes value as a pair, so any other type throws InvalidCastException and null throws
		/// NullReferenceException; it returns -1 because no index is known.
		/// </summary>
		int IList.Add(object value)
		{
			Add((KeyValuePair<object, object>)value);
			return -1;
		}

		int IList.IndexOf(object value)
		{
			throw new NotSupportedException();
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		void IList.Remove(object value)
		{
			throw new NotSupportedException();
		}

		bool IList.IsFixedSize
		{
			get { return IsReadOnly; }
		}

		/// <summary>
		/// Returns the pair boxed; setting by index is not supported.
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		bool ICollection<KeyValuePair<object, object>>.Contains(KeyValuePair<object, object> item)
		{
			throw new NotSupportedException();
		}

		bool ICollection<KeyValuePair<object, object>>.Remove(KeyValuePair<object, object> item)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Reports no internal synchronization, and SyncRoot is the dictionary itself.
		/// </summary>
		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return this; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Walks the dictionary by index up to a count captured at creation. With 2 items, index
		/// goes -1, then 0 (true), then 1 (true), then 2 (false), and later calls stay at 2 and
		/// keep returning false.
		/// </summary>
		[Serializable]
		private struct Enumerator : IEnumerator<KeyValuePair<object, object>>
		{
			private NDictionary owner;
			private int index;
			private int count;

			private KeyValuePair<object, object> current;

			private int version;

			public Enumerator(NDictionary owner)
			{
				this.owner = owner;
				this.index = -1;
				// The count is fixed here, so an add or remove made through this object is caught
				// by the version check rather than by the count.
				this.count = owner.Count;
				this.current = default(KeyValuePair<object, object>);
				this.version = owner._version;
			}

			void IDisposable.Dispose()
			{
			}

			object IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				// Only mutations made through this object's own methods change _version.
				if (owner._version != version)
				{
					throw new InvalidOperationException();
				}
				if (index != count)
				{
					index++;
				}
				if (index != count)
				{
					// The pair is read by position, one native call per step.
					current = owner[index];
					return true;
				}
				return false;
			}

			public void Reset()
			{
				if (owner._version != version)
				{
					throw new InvalidOperationException();
				}
				index = -1;
			}

			public KeyValuePair<object, object> Current
			{
				get
				{
					// Current is invalid before the first MoveNext and after the end has been
					// reached.
					if (index == -1 || index == count)
					{
						throw new InvalidOperationException();
					}
					return current;
				}
			}
		}

		/// <summary>
		/// Uses the same index and version logic as Enumerator but yields DictionaryEntry values.
		/// Entry, Key and Value do not check the position, so before the first MoveNext they return
		/// the null key and value of the default pair.
		/// </summary>
		private struct DictionaryEnumerator : IDictionaryEnumerator
		{
			private NDictionary owner;
			private int index;
			private int count;

			private KeyValuePair<object, object> current;

			private int version;

			public DictionaryEnumerator(NDictionary owner)
			{
				this.owner = owner;
				this.index = -1;
				this.count = owner.Count;
				this.current = default(KeyValuePair<object, object>);
				this.version = owner._version;
			}

			/// <summary>
			/// Returns the boxed Entry for the current position.
			/// </summary>
			public object Current
			{
				get { return Entry; }
			}

			public bool MoveNext()
			{
				if (owner._version != version)
				{
					throw new InvalidOperationException();
				}
				if (index != count)
				{
					index++;
				}
				if (index != count)
				{
					current = owner[index];
					return true;
				}
				return false;
			}

			public void Reset()
			{
				if (owner._version != version)
				{
					throw new InvalidOperationException();
				}
				index = -1;
			}

			public DictionaryEntry Entry
			{
				get { return new DictionaryEntry(current.Key, current.Value); }
			}

			public object Key
			{
				get { return current.Key; }
			}

			public object Value
			{
				get { return current.Value; }
			}
		}

		/// <summary>
		/// Read-only view of the keys, built on ObjectReadOnlyCollection. It gives the base class
		/// the native calls for reading one key, reading all keys and reading the count. The
		/// caller-buffer bulk read, object conversion and change notifications throw
		/// NotSupportedException.
		/// </summary>
		public sealed class KeyCollection : ObjectReadOnlyCollection
		{
			internal KeyCollection(NDictionary owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Reads the key at a position, in the same order as the dictionary's pairs.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NDictionaryGetKeyN(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NDictionaryGetKeysN(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// Uses the dictionary's own count, because each pair has exactly one key.
				return NDictionaryGetCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Shares the owner's _version, so a change to the dictionary also invalidates
			/// enumeration over Keys.
			/// </summary>
			protected internal override int Version
			{
				get { return ((NDictionary)_owner)._version; }
			}

			/// <summary>
			/// Declares that the out-array bulk read in GetAllOutNative is available.
			/// </summary>
			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			/// <summary>
			/// Converts the native key array object into a managed Array, with the same handle
			/// hand-off used by the dictionary's ToItemArray.
			/// </summary>
			public Array ToItemArray()
			{
				HNObject hKeys;
				NResult.Check(NDictionaryToKeyArray(_owner.SafeHandle, out hKeys));
				try
				{
					using (NArray keys = NObject.FromHandle<NArray>(hKeys))
					{
						hKeys = null;
						return NArray.ToArray(keys);
					}
				}
				catch
				{
					if (hKeys != null)
					{
						hKeys.Dispose();
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Read-only view of the values, set up like KeyCollection but backed by the native value
		/// accessors.
		/// </summary>
		public sealed class ValueCollection : ObjectReadOnlyCollection
		{
			internal ValueCollection(NDictionary owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Reads the value at a position, matching the key at the same index in KeyCollection.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NDictionaryGetValueN(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NDictionaryGetValuesN(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NDictionaryGetCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Shares the owner's _version, so a change to the dictionary also invalidates
			/// enumeration over Values.
			/// </summary>
			protected internal override int Version
			{
				get { return ((NDictionary)_owner)._version; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			/// <summary>
			/// Converts the native value array object into a managed Array; the local handle is
			/// nulled once the NArray wrapper owns it.
			/// </summary>
			public Array ToItemArray()
			{
				HNObject hValues;
				NResult.Check(NDictionaryToValueArray(_owner.SafeHandle, out hValues));
				try
				{
					using (NArray values = NObject.FromHandle<NArray>(hValues))
					{
						hValues = null;
						return NArray.ToArray(values);
					}
				}
				catch
				{
					if (hValues != null)
					{
						hValues.Dispose();
					}
					throw;
				}
			}
		}
	}
}
