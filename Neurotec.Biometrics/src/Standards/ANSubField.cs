/*
 * Wraps a native NBiometrics subfield handle and exposes its name, string value, raw data buffer
 * and an ordered list of string items through P/Invoke. Each property sends its read or write to a
 * native function on the object's handle through the NObject helpers GetString, SetString and
 * GetObject, so no value is cached on the managed side. The nested ItemCollection plugs the
 * subfield item functions into the StringCollection base by overriding its native hooks. It also
 * adds per-item names, type names and data buffers. A static constructor registers the native type
 * with a factory that calls the private constructor, so instances are created from handles rather
 * than by callers.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Collections.ObjectModel;

namespace Neurotec.Biometrics.Standards
{
	public sealed class ANSubField : NObject
	{
		#region Nested classes

		/// <summary>
		/// Several hooks throw NotSupportedException instead of calling native code: object
		/// conversion, bulk reads, plain add, remove by value, clear, and the collection-changed
		/// callbacks.
		/// </summary>
		public sealed class ItemCollection : StringCollection
		{
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldGetItemCount(HNObject hSubField, out int value);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldGetItemCapacity(HNObject hSubField, out int value);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldSetItemCapacity(HNObject hSubField, int value);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldGetItemN(HNObject hSubField, int index, out HNString hValue);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldSetItemN(HNObject hSubField, int index, HNString hValue);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldGetItemDataN(HNObject hSubField, int index, out HNObject hValue);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldAddItemN(HNObject hSubField, HNString hValue, out int index);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldAddItemExN(HNObject hSubField, HNString hName, HNString hItemTypeName, HNString hValue, out int index);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldInsertItemN(HNObject hSubField, int index, HNString hValue);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldInsertItemExN(HNObject hSubField, int index, HNString hName, HNString hItemTypeName, HNString hValue);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldRemoveItemAt(HNObject hSubField, int index);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldRemoveItemRange(HNObject hSubField, int index, int count);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldGetItemNameN(HNObject hField, int index, out HNString hName, out HNString hTypeName);
			[DllImport("NBiometrics")]
			private static extern int ANSubFieldSetItemNameN(HNObject hField, int index, HNString hName, HNString hTypeName);

			/// <summary>
			/// The owner goes to the base class, and the extended methods below read its handle as
			/// _owner.SafeHandle.
			/// </summary>
			internal ItemCollection(ANSubField owner)
				: base(owner)
			{
			}

			#region Implementation of abstract members

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out HNString hValue)
			{
				return ANSubFieldGetItemN(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotSupportedException();
			}

			protected override int SetNative(HNObject handle, int index, HNString hValue)
			{
				return ANSubFieldSetItemN(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNString hValue)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// This is the only add hook bound to native code, because AddNative throws.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNString hValue, out int index)
			{
				return ANSubFieldAddItemN(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNString hValue)
			{
				return ANSubFieldInsertItemN(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNString hValue, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANSubFieldGetItemCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return ANSubFieldGetItemCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return ANSubFieldSetItemCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANSubFieldRemoveItemAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				return ANSubFieldRemoveItemRange(handle, index, count);
			}

			protected override int ClearNative(HNObject handle)
			{
				throw new NotSupportedException();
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
			/// Tells the base to add items through AddWithOutIndexNative, which returns the new
			/// item's index.
			/// </summary>
			protected override bool SupportsAddWithOutIndex { get { return true; } }

			/// <summary>
			/// Range removal is bound to ANSubFieldRemoveItemRange, so support is reported.
			/// </summary>
			protected override bool SupportsRemoveRange { get { return true; } }

			#endregion

			/// <summary>
			/// Adds an item that carries a name and type name as well as its value, and returns the
			/// index reported by the native side. The wrappers are created in the order value,
			/// name, type name, but passed in the order name, type name, value. NResult.Check
			/// throws on a failing result code before index is returned. All three wrappers live
			/// only for the duration of the call.
			/// </summary>
			public int Add(string name, string typeName, string value)
			{
				int index;
				using (var instance = new NStringWrapper(value))
				using (var instanceName = new NStringWrapper(name))
				using (var instanceTypeName = new NStringWrapper(typeName))
					NResult.Check(ANSubFieldAddItemExN(_owner.SafeHandle, instanceName, instanceTypeName, instance, out index));
				return index;
			}

			/// <summary>
			/// Works like the three-string Add but places the item at index and returns nothing.
			/// Items at and after index presumably shift, though that is up to the native side.
			/// </summary>
			public void Insert(int index, string name, string typeName, string value)
			{
				using (var instance = new NStringWrapper(value))
				using (var instanceName = new NStringWrapper(name))
				using (var instanceTypeName = new NStringWrapper(typeName))
					NResult.Check(ANSubFieldInsertItemExN(_owner.SafeHandle, index, instanceName, instanceTypeName, instance));
			}

			/// <summary>
			/// Returns the item's name and passes its type name back through the out parameter,
			/// both read in one native call.
			/// </summary>
			public string GetName(int index, out string typeName)
			{
				HNString hName;
				HNString hTypeName;
				NResult.Check(ANSubFieldGetItemNameN(_owner.SafeHandle, index, out hName, out hTypeName));
				// Both handles are released only after their text has been copied into managed
				// strings.
				using (hName)
				using (hTypeName)
				{
					typeName = hTypeName.ToString();
					return hName.ToString();
				}
			}

			/// <summary>
			/// Replaces the name and type name of the item at index together. Its value is left
			/// untouched.
			/// </summary>
			public void SetName(int index, string name, string typeName)
			{
				using (var instanceName = new NStringWrapper(name))
				using (var instanceTypeName = new NStringWrapper(typeName))
					NResult.Check(ANSubFieldSetItemNameN(_owner.SafeHandle, index, instanceName, instanceTypeName));
			}

			/// <summary>
			/// Returns the item's data as a new NBuffer wrapped around the native handle.
			/// </summary>
			public NBuffer GetData(int index)
			{
				HNObject hData;
				NResult.Check(ANSubFieldGetItemDataN(_owner.SafeHandle, index, out hData));
				try
				{
					return FromHandle<NBuffer>(hData, true);
				}
				catch
				{
					// If wrapping fails, no managed object owns the handle yet, so it is disposed
					// here before the exception is rethrown.
					hData.Dispose();
					throw;
				}
			}
		}

		#endregion

		#region Static fields

		[DllImport("NBiometrics")]
		private static extern int ANSubFieldTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANSubFieldGetValueN(HNObject hSubField, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANSubFieldGetDataN(HNObject hSubField, out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANSubFieldSetValueN(HNObject hSubField, HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANSubFieldGetNameN(HNObject hSubField, out HNString hValue);

		[DllImport("NBiometrics")]
		private static extern int ANSubFieldSetNameN(HNObject hSubField, HNString hValue);

		#endregion

		#region Public static properties

		/// <summary>
		/// Queries ANSubFieldTypeOf on every access rather than storing the result.
		/// </summary>
		public static NType NativeType { get { return GetObject<NType>(ANSubFieldTypeOf, true); } }

		#endregion

		static ANSubField()
		{
			// Maps the native type to ANSubField with a factory that calls the private
			// constructor, and names ANField as the related owner type.
			NTypeMap.Add(ANSubFieldTypeOf, typeof(ANSubField), (h) => new ANSubField(h), typeof(ANField));
		}

		#region Private fields

		/// <summary>
		/// Created once in the constructor, so every read of Items returns the same collection
		/// bound to this subfield.
		/// </summary>
		private readonly ItemCollection _items;

		#endregion

		#region Constructor

		private ANSubField(HNObject handle) : base(handle)
		{
			_items = new ItemCollection(this);
		}

		#endregion

		public new ANField Owner
		{
			// A null owner stays null. An owner of any other type makes the cast throw
			// InvalidCastException.
			get { return (ANField)base.Owner; }
		}

		public string Value
		{
			// Each get asks the native subfield for its current value.
			get { return GetString(ANSubFieldGetValueN); }
			set { SetString(ANSubFieldSetValueN, value); }
		}

		public NBuffer Data
		{
			// Read-only. Each get wraps the native data buffer in an NBuffer.
			get { return GetObject<NBuffer>(ANSubFieldGetDataN, true); }
		}

		public string Name
		{
			// Read and written through native calls, like Value.
			get { return GetString(ANSubFieldGetNameN); }
			set { SetString(ANSubFieldSetNameN, value); }
		}

		public ItemCollection Items
		{
			get { return _items; }
		}
	}
}
