/*
 * Wraps a native property descriptor handle so managed code can read, write, reset and watch one
 * property on a native component, and can read that property's metadata: type, format, default,
 * minimum, maximum and standard values. Values cross the boundary as NValue objects, built with
 * NValue.FromObject and read back with NValue.ToObject. The static constructor registers the class
 * with NTypeMap and supplies a factory that wraps a raw handle in an instance.
 * AsPropertyDescriptor adapts an instance to System.ComponentModel. The standard-value list is
 * created once per instance and also feeds the lazily built Converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.ComponentModel
{
	public class NPropertyDescriptor : NMemberDescriptor
	{
		#region Native Methods

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorGetPropertyType(HNObject hPropertyDescriptor, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorGetFormat(HNObject hPropertyDescriptor, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorGetDefaultValue(HNObject hPropertyDescriptor, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorGetMinValue(HNObject hPropertyDescriptor, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorGetMaxValue(HNObject hPropertyDescriptor, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorGetValueN(HNObject hPropertyDescriptor, HNObject hComponent, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorSetValueN(HNObject hPropertyDescriptor, HNObject hComponent, HNObject hValue);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorCanResetValue(HNObject hPropertyDescriptor, HNObject hComponent,
			out bool value);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorResetValue(HNObject hPropertyDescriptor, HNObject hComponent);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorAddValueChanged(HNObject hPropertyDescriptor, HNObject hComponent,	HNCallback hCallback);

		[DllImport("NCore")]
		private static extern int NPropertyDescriptorRemoveValueChanged(HNObject hPropertyDescriptor, HNObject hComponent, HNCallback hCallback);

		#endregion

		#region Fields

		private readonly StdValueCollection _stdValues;
		private TypeConverter _converter;

		#endregion

		/// <summary>
		/// Registers this class and its handle-wrapping factory for the native type;
		/// typeof(NCustomPropertyDescriptor) is passed along with them.
		/// </summary>
		static NPropertyDescriptor()
		{
			var t = typeof(NPropertyDescriptor);

			NTypeMap.Add(NPropertyDescriptorTypeOf, t,
				h => new NPropertyDescriptor(h),
				typeof(NCustomPropertyDescriptor));
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NPropertyDescriptorTypeOf, true);
			}
		}

		#region Constructors

		protected NPropertyDescriptor(HNObject handle)
			: base(handle)
		{
			_stdValues = new StdValueCollection(this);
		}
		#endregion

		#region Methods

		/// <summary>
		/// The native call hands back an owned value handle. Once FromHandle has wrapped it, h is
		/// set to null so the catch block cannot dispose a handle that the using block now owns.
		/// </summary>
		public object GetValue(NObject component)
		{
			HNObject h;
			NResult.Check(NPropertyDescriptorGetValueN(SafeHandle, NObject.ToHandle(component), out h));
			try
			{
				using (var value = NObject.FromHandle<NValue>(h))
				{
					h = null;
					return NValue.ToObject(value);
				}
			}
			catch
			{
				// Reached with a live handle only if wrapping failed before ownership moved; the
				// raw handle is released and the exception rethrown.
				if (h != null)
				{
					h.Dispose();
				}
				throw;
			}
		}

		/// <summary>
		/// The managed value goes into a temporary NValue that is disposed once the native call
		/// returns; a native failure surfaces as an exception from NResult.Check.
		/// </summary>
		public void SetValue(NObject component, object value)
		{
			using (var v = NValue.FromObject(value))
			{
				NResult.Check(NPropertyDescriptorSetValueN(SafeHandle, NObject.ToHandle(component), NObject.ToHandle(v)));
			}
		}

		public bool CanResetValue(NObject component)
		{
			bool value;
			NResult.Check(NPropertyDescriptorCanResetValue(SafeHandle, NObject.ToHandle(component), out value));
			return value;
		}

		public void ResetValue(NObject component)
		{
			NResult.Check(NPropertyDescriptorResetValue(SafeHandle, NObject.ToHandle(component)));
		}

		public PropertyDescriptor AsPropertyDescriptor()
		{
			return new NPropertyDescriptorPropertyDescriptor(this);
		}

		/// <summary>
		/// A callback pairing emptyHandlerCallback with this descriptor and the handler is built
		/// only for the native call and disposed right after it.
		/// </summary>
		public void AddValueChanged(NObject component, EventHandler handler)
		{
			using (var callback = NTypes.CreateCallback(emptyHandlerCallback, this, handler))
			{
				NResult.Check(NPropertyDescriptorAddValueChanged(SafeHandle, NObject.ToHandle(component), callback));
			}
		}

		/// <summary>
		/// Builds its callback the same way, from the same handler, as AddValueChanged.
		/// </summary>
		public void RemoveValueChanged(NObject component, EventHandler handler)
		{
			using (var callback = NTypes.CreateCallback(emptyHandlerCallback, this, handler))
			{
				NResult.Check(NPropertyDescriptorRemoveValueChanged(SafeHandle, NObject.ToHandle(component), callback));
			}
		}

		#endregion

		#region Properties

		public NType PropertyType
		{
			get
			{
				return GetObject<NType>(NPropertyDescriptorGetPropertyType, true);
			}
		}

		public string Format
		{
			get
			{
				return GetString(NPropertyDescriptorGetFormat);
			}
		}

		/// <summary>
		/// Each read fetches a fresh native value, converts it to a managed object and disposes the
		/// wrapper, so nothing is cached.
		/// </summary>
		public object DefaultValue
		{
			get
			{
				using (var value = GetObject<NValue>(NPropertyDescriptorGetDefaultValue))
				{
					return NValue.ToObject(value);
				}
			}
		}

		/// <summary>
		/// Read the same way as DefaultValue, with a new native fetch on every access.
		/// </summary>
		public object MinValue
		{
			get
			{
				using (var value = GetObject<NValue>(NPropertyDescriptorGetMinValue))
				{
					return NValue.ToObject(value);
				}
			}
		}

		public object MaxValue
		{
			get
			{
				using (var value = GetObject<NValue>(NPropertyDescriptorGetMaxValue))
				{
					return NValue.ToObject(value);
				}
			}
		}

		public StdValueCollection StdValues
		{
			get
			{
				return _stdValues;
			}
		}

		/// <summary>
		/// Built on first access and then reused, so later reads return the same converter
		/// instance.
		/// </summary>
		public TypeConverter Converter
		{
			get
			{
				return _converter ?? (_converter = GetConverter());
			}
		}

		/// <summary>
		/// Passes the native type, attributes, format and standard values, plus the managed Type
		/// from PropertyType.ToType(attributes, true), to NTypeTypeConverter.FromType, which picks
		/// the converter. Array types, for example, are handled by NTypeArrayTypeConverter.
		/// </summary>
		private TypeConverter GetConverter()
		{
			var type = PropertyType;
			var attributes = Attributes;
			return NTypeTypeConverter.FromType(type, attributes, Format, StdValues, type.ToType(attributes, true));
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Read-only view of the property's standard name/value pairs. Each native NNameValuePair_
		/// is turned into a KeyValuePair by NNameValuePair_.ToStruct and released by
		/// NNameValuePair_.Dispose. Items come either one at a time by index or all at once through
		/// GetAllOutNative, and SupportsGetAllOut reports true for that path.
		/// </summary>
		public sealed class StdValueCollection : Neurotec.Collections.ObjectModel.DisposableStructReadOnlyCollection<KeyValuePair<string, object>, NNameValuePair_>
		{
			#region Native Methods

			[DllImport("NCore")]
			private static extern int NPropertyDescriptorGetStdValueCount(HNObject hPropertyDescriptor,
				out int value);

			[DllImport("NCore")]
			private static extern int NPropertyDescriptorGetStdValue(HNObject hPropertyDescriptor, int index, out NNameValuePair_ value);

			[DllImport("NCore")]
			private static extern int NPropertyDescriptorGetStdValues(HNObject hPropertyDescriptor, out IntPtr arValues, out int valueCount);

			#endregion

			#region Constructors

			internal StdValueCollection(NPropertyDescriptor owner)
				: base(owner)
			{
			}

			#endregion

			/// <summary>
			/// Throws because elements are structs produced by GetToStruct, not NObject wrappers.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override NTypes.NativeStructToStruct<KeyValuePair<string, object>, NNameValuePair_> GetToStruct()
			{
				return new NTypes.NativeStructToStruct<KeyValuePair<string, object>, NNameValuePair_>(NNameValuePair_.ToStruct);
			}

			protected override NTypes.DisposeNativeStruct<NNameValuePair_> GetDispose()
			{
				return new NTypes.DisposeNativeStruct<NNameValuePair_>(NNameValuePair_.Dispose);
			}

			protected override int GetNative(HNObject handle, int index, out NNameValuePair_ value)
			{
				return NPropertyDescriptorGetStdValue(handle, index, out value);
			}

			/// <summary>
			/// Only the form where the native side allocates the array is supported; filling a
			/// caller buffer throws.
			/// </summary>
			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NPropertyDescriptorGetStdValues(handle, out arValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NPropertyDescriptorGetStdValueCount(handle, out value);
			}

			/// <summary>
			/// Standard values raise no change notifications, so subscribing or unsubscribing
			/// throws.
			/// </summary>
			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAllOut
			{
				get
				{
					return true;
				}
			}
		}
		#endregion
	}
}
