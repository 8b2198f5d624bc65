/*
 * Wraps a native field handle as an object with a value, name, header, number and binary data,
 * plus two live collections. One holds string items, each of which can also carry a name, a type
 * name and a data buffer. The other holds sub-fields returned as ANSubField objects. The private
 * constructor builds both collections once with the field as their owner, and the static
 * constructor registers the factory that NTypeMap uses to create ANField instances from native
 * handles. Every property and collection call passes a handle straight to the native library, so
 * nothing beyond the two collection objects is kept on the managed side. Strings cross the
 * boundary through NStringWrapper instances that live only for one native call. Handles returned
 * by native code are wrapped with FromHandle and disposed if the wrapping throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Neurotec.Collections.ObjectModel;
using Neurotec.IO;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public sealed class ANField: NObject
	{
		#region Nested types

		/// <summary>
		/// String list of the field's items. The base-class operations map onto the native item
		/// functions, while the public members at the end reach the per-item name, type name and
		/// data that the plain string slots do not carry.
		/// </summary>
		public sealed class ItemCollection: StringCollection
		{
			#region Private Methods

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetItemCount(HNObject hField, out int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetItemCapacity(HNObject hField, out int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldSetItemCapacity(HNObject hField, int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetItemN(HNObject hField, int index, out HNString hValue);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldSetItemN(HNObject hField, int index, HNString hValue);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetItemDataN(HNObject hField, int index, out HNObject hValue);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldAddItemN(HNObject hField, HNString hValue, out int index);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldAddItemExN(HNObject hField, HNString hName, HNString hItemTypeName, HNString hValue, out int index);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldInsertItemN(HNObject hField, int index, HNString hValue);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldInsertItemExN(HNObject hField, int index, HNString hName, HNString hItemTypeName, HNString hValue);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldRemoveItemAt(HNObject hField, int index);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldRemoveItemRange(HNObject hField, int index, int count);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetItemNameN(HNObject hField, int index, out HNString hName, out HNString hTypeName);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldSetItemNameN(HNObject hField, int index, HNString hName, HNString hTypeName);

			/// <summary>
			/// Internal, so outside callers get the collection only through ANField.Items, and it
			/// is built once per field.
			/// </summary>
			internal ItemCollection(ANField owner) : base(owner)
			{
			}

			#endregion

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Overrides return the raw native status; the public members below pass their own
			/// statuses to NResult.Check.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNString hValue)
			{
				return ANFieldGetItemN(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, HNString hValue)
			{
				return ANFieldSetItemN(handle, index, hValue);
			}

			protected override int AddNative(HNObject handle, HNString hValue)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Adding goes through the native call that reports the new item's index, which is why
			/// SupportsAddWithOutIndex is true.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNString hValue, out int index)
			{
				return ANFieldAddItemN(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNString hValue)
			{
				return ANFieldInsertItemN(handle, index, hValue);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNString hValue, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANFieldGetItemCount(handle, out value);
			}

			/// <summary>
			/// Unlike the positions collection of ANFImageBinaryRecord, this collection forwards
			/// capacity to native code for both reading and setting.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return ANFieldGetItemCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return ANFieldSetItemCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANFieldRemoveItemAt(handle, index);
			}

			/// <summary>
			/// A range is removed in a single native call; SupportsRemoveRange is true so that this
			/// path is advertised.
			/// </summary>
			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				return ANFieldRemoveItemRange(handle, index, count);
			}

			/// <summary>
			/// Clearing is refused with NotSupportedException, so emptying the items means removing
			/// them by index or by range.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				throw new NotSupportedException();
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			#region Protected Properties

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsRemoveRange
			{
				get { return true; }
			}

			#endregion

			/// <summary>
			/// Adds an item with a name and a type name alongside its value, and returns the index
			/// reported by the native call. The wrappers are created in a different order from the
			/// one they are passed in, but each still reaches its own parameter by name.
			/// </summary>
			public int Add(string name, string typeName, string value)
			{
				int index;
				using (var nValue = new NStringWrapper(value))
				using (var nName = new NStringWrapper(name))
				using (var nTypeName = new NStringWrapper(typeName))
				{
					// NResult.Check runs inside the using block, so all three wrappers stay alive
					// while the status is checked and are disposed whether or not it throws.
					NResult.Check(ANFieldAddItemExN(_owner.SafeHandle, nName, nTypeName, nValue, out index));
				}
				return index;
			}

			/// <summary>
			/// Same wrapping as Add, but the item is placed at the caller's index; that index is
			/// not checked here and goes straight to native code.
			/// </summary>
			public void Insert(int index, string name, string typeName, string value)
			{
				using (var nValue = new NStringWrapper(value))
				using (var nName = new NStringWrapper(name))
				using (var nTypeName = new NStringWrapper(typeName))
				{
					NResult.Check(ANFieldInsertItemExN(_owner.SafeHandle, index, nName, nTypeName, nValue));
				}
			}

			/// <summary>
			/// Both names come back as native strings; both handles are disposed by the using blocks
			/// even if a conversion throws.
			/// </summary>
			public string GetName(int index, out string typeName)
			{
				HNString hName;
				HNString hTypeName;
				// Neither string handle is converted until NResult.Check has seen the status of
				// the native call.
				NResult.Check(ANFieldGetItemNameN(_owner.SafeHandle, index, out hName, out hTypeName));
				using (hName)
				using (hTypeName)
				{
					// typeName is assigned before the return because an out parameter must be set
					// on every path that returns normally.
					typeName = hTypeName.ToString();
					return hName.ToString();
				}
			}

			/// <summary>
			/// This class sets an item's name and type name together, in one native call.
			/// </summary>
			public void SetName(int index, string name, string typeName)
			{
				using (var nName = new NStringWrapper(name))
				using (var nTypeName = new NStringWrapper(typeName))
				{
					NResult.Check(ANFieldSetItemNameN(_owner.SafeHandle, index, nName, nTypeName));
				}
			}

			/// <summary>
			/// Returns the item's data wrapped as NBuffer. If FromHandle throws, the raw handle is
			/// disposed and the exception is rethrown. On success the handle is not disposed here
			/// and stays inside the returned object.
			/// </summary>
			public NBuffer GetData(int index)
			{
				HNObject hValue;
				NResult.Check(ANFieldGetItemDataN(_owner.SafeHandle, index, out hValue));
				try
				{
					return FromHandle<NBuffer>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Sub-fields are created by native code. The Set, Add and Insert overrides that would take
		/// an existing handle throw NotSupportedException, so new entries come from the
		/// string-based Add and Insert overloads, which return the ANSubField they created.
		/// </summary>
		public sealed class SubFieldCollection: NObjectCollection<ANSubField>
		{
			#region Private Methods

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetSubFieldCount(HNObject hField, out int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetSubFieldEx(HNObject hField, int index, out HNObject value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldGetSubFieldCapacity(HNObject hField, out int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldSetSubFieldCapacity(HNObject hField, int value);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldAddSubFieldN(HNObject hField, HNString hValue, out int index, out HNObject hSubField);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldAddSubFieldExN(HNObject hField, HNString hName, HNString hValue, out int index, out HNObject hSubField);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldInsertSubFieldN(HNObject hField, int index, HNString hValue, out HNObject hSubField);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldInsertSubFieldExN(HNObject hField, int index, HNString hName, HNString hValue, out HNObject hSubField);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldRemoveSubFieldAt(HNObject hField, int index);

			[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
			private static extern int ANFieldRemoveSubFieldRange(HNObject hField, int index, int count);

			internal SubFieldCollection(ANField owner) : base(owner)
			{
			}

			#endregion

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Reads use the Ex native getter, which returns a sub-field handle rather than a
			/// string.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return ANFieldGetSubFieldEx(handle, index, out hValue);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANFieldGetSubFieldCount(handle, out value);
			}

			/// <summary>
			/// Capacity reads and writes go to native code, as they do in ItemCollection.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return ANFieldGetSubFieldCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return ANFieldSetSubFieldCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return ANFieldRemoveSubFieldAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				return ANFieldRemoveSubFieldRange(handle, index, count);
			}

			/// <summary>
			/// As with items, clearing is refused, and removal works only by index or by range.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				throw new NotSupportedException();
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			#region Protected Properties

			protected override bool SupportsRemoveRange
			{
				get { return true; }
			}

			#endregion

			/// <summary>
			/// Creates a sub-field from a value alone. NResult.Check runs before the try, so a
			/// failed native call throws before any handle is wrapped. The native call also reports
			/// an index, which this overload receives but does not return.
			/// </summary>
			public ANSubField Add(string value)
			{
				int index;
				HNObject handle;
				using (var nValue = new NStringWrapper(value))
				{
					NResult.Check(ANFieldAddSubFieldN(_owner.SafeHandle, nValue, out index, out handle));
				}
				try
				{
					// If wrapping the returned handle throws, the handle is disposed before the
					// exception is rethrown; on success the ANSubField holds it.
					return FromHandle<ANSubField>(handle, true);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Same flow as Add(string), with a sub-field name passed as well to the Ex native
			/// variant.
			/// </summary>
			public ANSubField Add(string name, string value)
			{
				int index;
				HNObject handle;
				using (var nValue = new NStringWrapper(value))
				using (var nName = new NStringWrapper(name))
				{
					NResult.Check(ANFieldAddSubFieldExN(_owner.SafeHandle, nName, nValue, out index, out handle));
				}
				try
				{
					return FromHandle<ANSubField>(handle, true);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Places the new sub-field at the caller's index and returns it; the native insert
			/// call reports no index.
			/// </summary>
			public ANSubField Insert(int index, string value)
			{
				HNObject handle;
				using (var nValue = new NStringWrapper(value))
				{
					NResult.Check(ANFieldInsertSubFieldN(_owner.SafeHandle, index, nValue, out handle));
				}
				try
				{
					return FromHandle<ANSubField>(handle, true);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}

			/// <summary>
			/// Named variant of Insert, with the same status check and the same dispose-on-failure
			/// handling as the Add overloads.
			/// </summary>
			public ANSubField Insert(int index, string name, string value)
			{
				HNObject handle;
				using (var nValue = new NStringWrapper(value))
				using (var nName = new NStringWrapper(name))
				{
					NResult.Check(ANFieldInsertSubFieldExN(_owner.SafeHandle, index, nName, nValue, out handle));
				}
				try
				{
					return FromHandle<ANSubField>(handle, true);
				}
				catch
				{
					handle.Dispose();
					throw;
				}
			}
		}

		#endregion

		/// <summary>
		/// Both collections are created once per field in the constructor and are shared by every
		/// caller of Items and SubFields.
		/// </summary>
		private readonly ItemCollection _items;
		private readonly SubFieldCollection _subFields;

		#region Private Methods

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldTypeOf(out HNObject hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldGetValueN(HNObject hField, out HNString hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldSetValueN(HNObject hField, HNString hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldGetDataN(HNObject hField, out HNObject hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldGetNumber(HNObject hField, out int value);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldGetHeader(HNObject hField, out HNString hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldGetNameN(HNObject hField, out HNString hValue);

		[DllImport(Lib.Name, CallingConvention = Lib.Convention, CharSet = Lib.Charset, ThrowOnUnmappableChar = true), SuppressUnmanagedCodeSecurity]
		private static extern int ANFieldSetNameN(HNObject hField, HNString hValue);

		static ANField()
		{
			// Registers the factory so that NTypeMap can turn native field handles into ANField.
			// The constructor is private and this lambda is its only caller, so every ANField
			// comes from this registration.
			NTypeMap.Add(ANFieldTypeOf, typeof(ANField), h => new ANField(h), typeof(ANRecord), typeof(ANSubField));
		}

		#endregion

		#region Public Static Properties

		public static NType NativeType
		{
			get { return GetObject<NType>(ANFieldTypeOf, true); }
		}

		#endregion

		#region Private Constructors

		/// <summary>
		/// The collections are built after the base constructor has taken the handle, and both keep
		/// this field as their owner.
		/// </summary>
		private ANField(HNObject handle) : base(handle)
		{
			_items = new ItemCollection(this);
			_subFields = new SubFieldCollection(this);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Hides NObject.Owner with the record type. The cast throws InvalidCastException if the
		/// owner is some other object, and a null owner comes back as null.
		/// </summary>
		public new ANRecord Owner
		{
			 get { return (ANRecord)base.Owner; }
		}

		/// <summary>
		/// Value and Name go through the shared GetString and SetString helpers, which make one
		/// native call per access with no caching.
		/// </summary>
		public string Value
		{
			get { return GetString(ANFieldGetValueN); }
			set { SetString(ANFieldSetValueN, value); }
		}

		/// <summary>
		/// Each read asks native code for the data object again and wraps the handle it returns.
		/// </summary>
		public NBuffer Data
		{
			get { return GetObject<NBuffer>(ANFieldGetDataN, true); }
		}

		public int Number
		{
			get
			{
				int value;
				// Read-only: native code reports the number, and its status is checked before the
				// value is returned.
				NResult.Check(ANFieldGetNumber(SafeHandle, out value));
				return value;
			}
		}

		public string Header
		{
			// Only a native getter is bound for the header, so the property is read-only.
			get { return GetString(ANFieldGetHeader); }
		}

		public string Name
		{
			get { return GetString(ANFieldGetNameN); }
			set { SetString(ANFieldSetNameN, value); }
		}

		public ItemCollection Items
		{
			get { return _items; }
		}

		public SubFieldCollection SubFields
		{
			get { return _subFields; }
		}

		#endregion
	}
}
