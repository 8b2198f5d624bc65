/*
 * Static entry point that asks the native library for the methods, properties, events and default
 * property name of either one native object or a native type. Each array getter follows the same
 * ownership pattern. The native call returns an unmanaged array of handles and a count,
 * NObjectArray takes them over and copies them into a managed array, and the locals are then
 * cleared. Clearing them means the catch block frees the raw handles only while ownership has not
 * yet passed. The static constructor registers the native type with NTypeMap without an instance
 * factory.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.ComponentModel
{
	public static class NTypeDescriptor
	{
		#region Native Methods

		[DllImport("NCore")]
		private static extern int NTypeDescriptorTypeOf(out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetMethods(HNObject hObject, out IntPtr arhMethods, out int methodCount);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetMethodsForType(HNObject hType, out IntPtr arhMethods, out int methodCount);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetProperties(HNObject hObject, out IntPtr arhProperties, out int propertyCount);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetPropertiesForType(HNObject hType, out IntPtr arhProperties, out int propertyCount);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetDefaultPropertyName(HNObject hObject, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetDefaultPropertyNameForType(HNObject hType, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetEvents(HNObject hObject, out IntPtr arhEvents, out int eventCount);

		[DllImport("NCore")]
		private static extern int NTypeDescriptorGetEventsForType(HNObject hType, out IntPtr arhEvents, out int eventCount);

		#endregion

		static NTypeDescriptor()
		{
			var t = typeof(NTypeDescriptor);

			NTypeMap.Add(NTypeDescriptorTypeOf, t,
				typeof(NMemberDescriptor));
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NTypeDescriptorTypeOf, true);
			}
		}

		public static NMethodDescriptor[] GetMethods(NObject obj)
		{
			IntPtr arhMethods;
			int methodCount;
			NResult.Check(NTypeDescriptorGetMethods(NObject.ToHandle(obj), out arhMethods, out methodCount));
			try
			{
				using (var methods = new NObjectArray<NMethodDescriptor>(arhMethods, methodCount))
				{
					// Once NObjectArray owns the handles, zeroing the pointer and count makes the
					// catch block pass nothing to release, which avoids a double release if
					// ToArray throws.
					arhMethods = IntPtr.Zero;
					methodCount = 0;
					return methods.ToArray();
				}
			}
			catch
			{
				// Holds the original pointer only when constructing NObjectArray failed; those
				// handles are released here and the exception is rethrown.
				NObject.UnrefArray(arhMethods, methodCount);
				throw;
			}
		}

		/// <summary>
		/// Same pattern as the instance overload, but the list is requested for a type instead of
		/// an object.
		/// </summary>
		public static NMethodDescriptor[] GetMethods(NType type)
		{
			IntPtr arhMethods;
			int methodCount;
			NResult.Check(NTypeDescriptorGetMethodsForType(NObject.ToHandle(type), out arhMethods, out methodCount));
			try
			{
				using (var methods = new NObjectArray<NMethodDescriptor>(arhMethods, methodCount))
				{
					arhMethods = IntPtr.Zero;
					methodCount = 0;
					return methods.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arhMethods, methodCount);
				throw;
			}
		}

		/// <summary>
		/// Same ownership pattern as GetMethods, yielding property descriptors for the given
		/// object.
		/// </summary>
		public static NPropertyDescriptor[] GetProperties(NObject obj)
		{
			IntPtr arhProperties;
			int propertyCount;
			NResult.Check(NTypeDescriptorGetProperties(NObject.ToHandle(obj), out arhProperties, out propertyCount));
			try
			{
				using (var properties = new NObjectArray<NPropertyDescriptor>(arhProperties, propertyCount))
				{
					arhProperties = IntPtr.Zero;
					propertyCount = 0;
					return properties.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arhProperties, propertyCount);
				throw;
			}
		}

		/// <summary>
		/// Type-level counterpart of GetProperties(NObject).
		/// </summary>
		public static NPropertyDescriptor[] GetProperties(NType type)
		{
			IntPtr arhProperties;
			int propertyCount;
			NResult.Check(NTypeDescriptorGetPropertiesForType(NObject.ToHandle(type), out arhProperties, out propertyCount));
			try
			{
				using (var properties = new NObjectArray<NPropertyDescriptor>(arhProperties, propertyCount))
				{
					arhProperties = IntPtr.Zero;
					propertyCount = 0;
					return properties.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arhProperties, propertyCount);
				throw;
			}
		}

		/// <summary>
		/// The native string handle is disposed after conversion.
		/// NTypeDescriptorTypeDescriptor.GetDefaultProperty treats a null or empty result as
		/// meaning there is no default property.
		/// </summary>
		public static string GetDefaultPropertyName(NObject obj)
		{
			HNString h;
			NResult.Check(NTypeDescriptorGetDefaultPropertyName(NObject.ToHandle(obj), out h));
			using (h)
			{
				return h.ToString();
			}
		}

		public static string GetDefaultPropertyName(NType type)
		{
			HNString h;
			NResult.Check(NTypeDescriptorGetDefaultPropertyNameForType(NObject.ToHandle(type), out h));
			using (h)
			{
				return h.ToString();
			}
		}

		/// <summary>
		/// Same ownership pattern as GetMethods, yielding event descriptors for the given object.
		/// </summary>
		public static NEventDescriptor[] GetEvents(NObject obj)
		{
			IntPtr arhEvents;
			int eventCount;
			NResult.Check(NTypeDescriptorGetEvents(NObject.ToHandle(obj), out arhEvents, out eventCount));
			try
			{
				using (var events = new NObjectArray<NEventDescriptor>(arhEvents, eventCount))
				{
					arhEvents = IntPtr.Zero;
					eventCount = 0;
					return events.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arhEvents, eventCount);
				throw;
			}
		}

		/// <summary>
		/// Type-level counterpart of GetEvents(NObject).
		/// </summary>
		public static NEventDescriptor[] GetEvents(NType type)
		{
			IntPtr arhEvents;
			int eventCount;
			NResult.Check(NTypeDescriptorGetEventsForType(NObject.ToHandle(type), out arhEvents, out eventCount));
			try
			{
				using (var events = new NObjectArray<NEventDescriptor>(arhEvents, eventCount))
				{
					arhEvents = IntPtr.Zero;
					eventCount = 0;
					return events.ToArray();
				}
			}
			catch
			{
				NObject.UnrefArray(arhEvents, eventCount);
				throw;
			}
		}
	}
}
