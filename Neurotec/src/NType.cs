/*
 * Wraps a native type object from the NCore library as a managed NType, which exposes reflection
 * data about the type, creates instances of it, and reads, writes and invokes members of objects
 * by name. Almost every member follows one path: wrap managed strings in NStringWrapper, call an
 * NCore export, pass the status code to NResult.Check, then hand any returned handle to FromHandle
 * so a managed object owns the native reference. The static ToNativeType and ToType translate
 * between CLR types and native types, first through fixed tables of simple types and then through
 * NTypeMap registrations. The nested Declared*Collection classes give NObjectReadOnlyCollection
 * the count, per-index and bulk native calls it needs to enumerate a type's members. The
 * constructor creates one collection of each kind, and that collection is kept for the object's
 * lifetime.
 */
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Reflection;
using System;
using System.Runtime.InteropServices;

namespace Neurotec
{
	/// <summary>
	/// Only the internal constructor can create instances, and the factory registered in the static
	/// constructor calls it. Callers get NType objects from GetType, NativeType, ToNativeType or
	/// the properties that return NType.
	/// </summary>
	public sealed class NType : NObject
	{
		#region Native imports

		#region NTypeCode

		/// <summary>
		/// Every import returns an int status code that callers pass to NResult.Check, and results
		/// come back through out parameters. Each import whose name ends in N passes or receives
		/// strings as HNString.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeCodeTypeOf(out HNObject hValue);

		#endregion

		#region NType

		[DllImport("NCore")]
		private static extern int NTypeTypeOf(out HNObject hValue);

		/// <summary>
		/// With mustExist false, GetType(string) leaves the not-found case to the native side
		/// instead of demanding the type.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeGetTypeWithNameN(HNString hName, bool mustExist, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeCreateInstanceWithNameN(HNString hName, NAttributes attributes, out HNObject hValue);

		/// <summary>
		/// Creates an instance of the type behind hType. The result comes back as a value handle,
		/// which CreateInstance unwraps with NValue.ToObject.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeCreateInstance(HNObject hType, NAttributes attributes, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeIsSubclassOf(HNObject hType, HNObject hOtherType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsAssignableFrom(HNObject hType, HNObject hOtherType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsInstanceOfType(HNObject hType, HNObject hObject, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeReset(HNObject hType, HNObject hObject);

		[DllImport("NCore")]
		private static extern int NTypeGetModule(HNObject hType, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetNameN(HNObject hType, out HNString hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetBaseType(HNObject hType, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetTypeCode(HNObject hType, out NTypeCode value);

		[DllImport("NCore")]
		private static extern int NTypeGetRootType(HNObject hType, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetRootTypeCode(HNObject hType, out NTypeCode value);

		[DllImport("NCore")]
		private static extern int NTypeGetValueSize(HNObject hType, out UIntPtr value);

		[DllImport("NCore")]
		private static extern int NTypeIsBasic(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsPrimitive(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsEnum(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsStruct(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsCallback(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsHandle(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsObject(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeGetAttributes(HNObject hType, out NAttributes value);

		[DllImport("NCore")]
		private static extern int NTypeIsDisposable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsPublic(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsStatic(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsSealed(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsAbstract(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsDeprecated(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeGetUseInsteadType(HNObject hType, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeIsEquatable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsComparable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsParsable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsSignNeutral(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsFlagsEnum(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsCloneable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsSerializable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeIsMemorySerializable(HNObject hType, out bool value);

		[DllImport("NCore")]
		private static extern int NTypeGetOwnerType(HNObject hType, out HNObject hValue);

		/// <summary>
		/// hObject selects the object whose property is read. ToHandle(obj) supplies it in the
		/// callers here.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeGetPropertyValueN(HNObject hType, HNObject hObject, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeSetPropertyValueN(HNObject hType, HNObject hObject, HNString hName, HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeResetPropertyValueN(HNObject hType, HNObject hObject, HNString hName);

		[DllImport("NCore")]
		private static extern int NTypeCopyPropertyValues(HNObject hType, HNObject hDstObject, HNObject hSrcObject);

		[DllImport("NCore")]
		private static extern int NTypeCapturePropertyValues(HNObject hType, HNObject hObject, HNObject hProperties);

		/// <summary>
		/// arhParameters points to parameterCount object handles. The object[] overload of
		/// InvokeMethod builds this block with ObjectArray and passes its Ptr and Length.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeInvokeMethodN(HNObject hType, HNObject hObject, HNString hName, IntPtr arhParameters, int parameterCount, out HNObject hResult);

		[DllImport("NCore")]
		private static extern int NTypeInvokeMethodWithPropertyBagN(HNObject hType, HNObject hObject, HNString hName, HNObject hParameters, out HNObject hResult);

		[DllImport("NCore")]
		private static extern int NTypeInvokeMethodWithStringN(HNObject hType, HNObject hObject, HNString hName, HNString hParameters, out HNObject hResult);

		[DllImport("NCore")]
		private static extern int NTypeAddEventHandlerN(HNObject hType, HNObject hObject, HNString hName, HNObject hCallback);

		[DllImport("NCore")]
		private static extern int NTypeRemoveEventHandlerN(HNObject hType, HNObject hObject, HNString hName, HNObject hCallback);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredEnumConstantWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredFieldWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredConstantWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredMethodWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		/// <summary>
		/// Returns a native array of method handles plus its length. GetDeclaredMethods wraps the
		/// array in NObjectArray, which then owns both the array and its handles.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredMethodsWithNameN(HNObject hType, HNString hName, out IntPtr arhValues, out int valueCount);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredPropertyWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredEventWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetDeclaredPartWithNameN(HNObject hType, HNString hName, out HNObject hValue);

		[DllImport("NCore")]
		private static extern int NTypeGetEnumAlternative(HNObject hType, out HNObject hValue);

		/// <summary>
		/// Formats a plain identifier string. No type handle is involved, so IdentifierToString is
		/// static.
		/// </summary>
		[DllImport("NCore")]
		private static extern int NTypeIdentifierToStringN(HNString hValue, HNString hFormat, out HNString hResult);

		#endregion
		
		#endregion

		/// <summary>
		/// Registers the native NType type with the managed NType class and a factory that wraps a
		/// raw handle in a new NType; the extra types are passed to the same registration.
		/// NTypeCode is registered on its own so that its native type maps to the managed enum.
		/// </summary>
		static NType()
		{
			NTypeMap.Add(NTypeTypeOf, typeof(NType), h => new NType(h), typeof(NTypes), typeof(NModule), typeof(NBuffer), typeof(NStream), typeof(NValue), typeof(NObjectPart));
			NTypeMap.Add(NTypeCodeTypeOf, typeof(NTypeCode));
		}

		#region Static methods

		/// <summary>
		/// Shortcut for GetType with mustExist set to false.
		/// </summary>
		public static NType GetType(string name) => GetType(name, false);

		public static NType GetType(string name, bool mustExist)
		{
			// The wrapper must stay alive across the native call, so the lookup runs inside its
			// using block.
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetTypeWithNameN(nName, mustExist, out hValue));
				try
				{
					// If wrapping throws, the catch disposes the raw handle so its native
					// reference is released. On success the returned NType owns the handle.
					return FromHandle<NType>(hValue, true);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Creates the instance with no attributes.
		/// </summary>
		public static object CreateInstance(string name)
			=> CreateInstance(name, NAttributes.None);

		/// <summary>
		/// Looks the type up by name and creates one instance of it in a single native call. The
		/// instance comes back boxed in a native value, which is unwrapped into a managed object.
		/// </summary>
		public static object CreateInstance(string name, NAttributes attributes)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeCreateInstanceWithNameN(nName, attributes, out hValue));
				try
				{
					using (var value = FromHandle<NValue>(hValue))
					{
						// Once value owns the handle, hValue is cleared so that the catch does not
						// dispose it again if ToObject throws. In that case the using block
						// disposes value instead.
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

		/// <summary>
		/// Maps a CLR type to its native NType. Null input gives null. When deepMap is set, object
		/// and Array map to the generic value and array types, and unregistered types fall back to
		/// the value type instead of returning null.
		/// </summary>
		public static NType ToNativeType(Type value, NAttributes attributes, bool deepMap)
		{
			#region Deep map

			if (value == null)
			{
				return null;
			}

			if (deepMap)
			{
				// Deep map - value only

				if (value == typeof(object))
				{
					// Only with deepMap does System.Object map to NValue's native type. Without
					// it, object falls through to the NTypeMap lookup.
					return NValue.NativeType;
				}

				// Deep map - array only

				if (value == typeof(Array))
				{
					return NArray.NativeType;
				}
			}

			#endregion

			// Simple types are matched by identity against a fixed table before any registration
			// lookup. For example, typeof(int) returns NTypes.NInt32NativeType.
			if (NTypeMap.IsSimple(value))
			{
				if (value == typeof(byte))
				{
					return NTypes.NUInt8NativeType;
				}
				if (value == typeof(sbyte))
				{
					return NTypes.NInt8NativeType;
				}
				if (value == typeof(ushort))
				{
					return NTypes.NUInt16NativeType;
				}
				if (value == typeof(short))
				{
					return NTypes.NInt16NativeType;
				}
				if (value == typeof(uint))
				{
					return NTypes.NUInt32NativeType;
				}
				if (value == typeof(int))
				{
					return NTypes.NInt32NativeType;
				}
				if (value == typeof(ulong))
				{
					return NTypes.NUInt64NativeType;
				}
				if (value == typeof(long))
				{
					return NTypes.NInt64NativeType;
				}
				if (value == typeof(float))
				{
					return NTypes.NSingleNativeType;
				}
				if (value == typeof(double))
				{
					return NTypes.NDoubleNativeType;
				}
				if (value == typeof(bool))
				{
					return NTypes.NBooleanNativeType;
				}
				if (value == typeof(char))
				{
					return NTypes.NCharNativeType;
				}
				if (value == typeof(string))
				{
					return NTypes.NStringNativeType;
				}
				// Native-sized unsigned and signed integers map to the native size types. ToType
				// maps NTypeCode.Pointer to nint as well.
				if (value == typeof(nuint))
				{
					return NTypes.NSizeTypeNativeType;
				}
				if (value == typeof(nint))
				{
					return NTypes.NSSizeTypeNativeType;
				}
				if (value == typeof(TimeSpan))
				{
					return NTypes.NTimeSpanNativeType;
				}
				if (value == typeof(DateTime))
				{
					return NTypes.NDateTimeNativeType;
				}
				if (value == typeof(Guid))
				{
					return NTypes.NGuidNativeType;
				}
				// The rational and complex structs come from this library and carry their own
				// NativeType instead of using NTypes.
				if (value == typeof(NURational))
				{
					return NURational.NativeType;
				}
				if (value == typeof(NRational))
				{
					return NRational.NativeType;
				}
				if (value == typeof(NComplex))
				{
					return NComplex.NativeType;
				}
			}

			// Any type that the simple table does not handle is looked up among the registrations
			// made through NTypeMap.Add, such as the ones in the static constructor.
			var reg = NTypeMap.Get(value);
			if (reg == null)
			{
				// An unregistered type maps to null in strict mode, while deep mode treats it as
				// an opaque value.
				if (!deepMap)
				{
					return null;
				}

				return NValue.NativeType;
			}
			// The registration holds the type handle. It is wrapped again here instead of being
			// returned as a stored NType.
			return FromHandle<NType>(reg.TypeHandle.DangerousGetHandle(), false, true);
		}

		/// <summary>
		/// Maps a native NType back to a CLR type, then applies the array or nullable shape
		/// requested in attributes. Null input, or an unmapped type without deepMap, gives null.
		/// </summary>
		public static Type ToType(NType value, NAttributes attributes, bool deepMap)
		{
			// Deep map - value and array only

			Type type = null;
			if (value != null)
			{
				if (deepMap)
				{
					// With deepMap, the generic value and array type codes map to object and
					// Array. This mirrors the deep-map branch of ToNativeType.
					switch (value.TypeCode)
					{
						case NTypeCode.Value:
							type = typeof(object);
							break;
						case NTypeCode.Array:
							type = typeof(Array);
							break;
					}
				}
				if (type == null)
				{
					// The switch is reached only for types that NTypeMap.IsSimple accepts, and it
					// reads TypeCode with a native call. A simple type whose code is not listed
					// leaves type null and falls through to the registration lookup.
					if (NTypeMap.IsSimple(value))
					{
						switch (value.TypeCode)
						{
							case NTypeCode.Byte:
								type = typeof(byte);
								break;
							case NTypeCode.SByte:
								type = typeof(sbyte);
								break;
							case NTypeCode.UInt16:
								type = typeof(ushort);
								break;
							case NTypeCode.Int16:
								type = typeof(short);
								break;
							case NTypeCode.UInt32:
								type = typeof(uint);
								break;
							case NTypeCode.Int32:
								type = typeof(int);
								break;
							case NTypeCode.UInt64:
								type = typeof(ulong);
								break;
							case NTypeCode.Int64:
								type = typeof(long);
								break;
							case NTypeCode.Single:
								type = typeof(float);
								break;
							case NTypeCode.Double:
								type = typeof(double);
								break;
							case NTypeCode.Boolean:
								type = typeof(bool);
								break;
							case NTypeCode.SizeType:
								type = typeof(nuint);
								break;
							case NTypeCode.SSizeType:
								type = typeof(nint);
								break;
							// This table is many-to-one, so it does not exactly invert
							// ToNativeType. Pointer and SSizeType both give nint, Result gives
							// int, and both AChar and WChar give char.
							case NTypeCode.Pointer:
								type = typeof(nint);
								break;
							case NTypeCode.Result:
								type = typeof(int);
								break;
							case NTypeCode.AChar:
							case NTypeCode.WChar:
								type = typeof(char);
								break;
							case NTypeCode.String:
								type = typeof(string);
								break;
							case NTypeCode.TimeSpan:
								type = typeof(TimeSpan);
								break;
							case NTypeCode.DateTime:
								type = typeof(DateTime);
								break;
							case NTypeCode.Guid:
								type = typeof(Guid);
								break;
							case NTypeCode.URational:
								type = typeof(NURational);
								break;
							case NTypeCode.Rational:
								type = typeof(NRational);
								break;
							case NTypeCode.Complex:
								type = typeof(NComplex);
								break;
						}
					}
				}
				if (type == null)
				{
					// Last step: a registered type gives its managed Type. Otherwise deepMap gives
					// object, and strict mode gives null.
					var reg = NTypeMap.Get(value.SafeHandle, null);
					type = reg != null ? reg.Type : (deepMap ? typeof(object) : null);
				}
			}
			if (type != null)
			{
				// Array takes precedence over Nullable when both flags are set. For example, Int32
				// with Array gives int[], and Int32 with only Nullable gives int?.
				if ((attributes & NAttributes.Array) == NAttributes.Array)
				{
					type = type.MakeArrayType();
				}
				else if ((attributes & NAttributes.Nullable) == NAttributes.Nullable)
				{
					type = typeof(Nullable<>).MakeGenericType(type);
				}
			}
			return type;
		}

		/// <summary>
		/// Both strings are wrapped for the call. The native result string is converted to a
		/// managed string, then disposed by the using block.
		/// </summary>
		public static string IdentifierToString(string value, string format)
		{
			using (var nValue = new NStringWrapper(value))
			using (var nFormat = new NStringWrapper(format))
			{
				HNString hResult;
				NResult.Check(NTypeIdentifierToStringN(nValue, nFormat, out hResult));
				using (hResult)
				{
					return hResult.ToString();
				}
			}
		}

		/// <summary>
		/// Passes a null format, so the native default formatting applies.
		/// </summary>
		public static string IdentifierToString(string value)
			=> IdentifierToString(value, null);

		#endregion

		#region Properties

		/// <summary>
		/// Both properties resolve their native type objects through the TypeOf imports on each
		/// access.
		/// </summary>
		public static NType NativeType => GetObject<NType>(NTypeTypeOf, true);
		public static NType NTypeCodeNativeType => GetObject<NType>(NTypeCodeTypeOf, true);

		#endregion

		/// <summary>
		/// One collection per member kind is built in the constructor and returned unchanged by the
		/// matching Declared* property. Each collection reaches the native side through this NType.
		/// </summary>
		private readonly DeclaredEnumConstantCollection declaredEnumConstants;
		private readonly DeclaredFieldCollection declaredFields;
		private readonly DeclaredConstantCollection declaredConstants;
		private readonly DeclaredConstructorCollection declaredConstructors;
		private readonly DeclaredMethodCollection declaredMethods;
		private readonly DeclaredPropertyCollection declaredProperties;
		private readonly DeclaredEventCollection declaredEvents;
		private readonly DeclaredPartCollection declaredParts;

		/// <summary>
		/// The collections take this as owner, so they exist as soon as construction finishes. The
		/// handle is stored by the base NObject constructor first.
		/// </summary>
		internal NType(HNObject handle)
			: base(handle)
		{
			this.declaredEnumConstants = new DeclaredEnumConstantCollection(this);
			this.declaredFields = new DeclaredFieldCollection(this);
			this.declaredConstants = new DeclaredConstantCollection(this);
			this.declaredConstructors = new DeclaredConstructorCollection(this);
			this.declaredMethods = new DeclaredMethodCollection(this);
			this.declaredProperties = new DeclaredPropertyCollection(this);
			this.declaredEvents = new DeclaredEventCollection(this);
			this.declaredParts = new DeclaredPartCollection(this);
		}

		#region Public methods

		public object CreateInstance()
			=> CreateInstance(NAttributes.None);

		/// <summary>
		/// Same flow as the static CreateInstance by name, but uses this type's own handle instead
		/// of a name lookup.
		/// </summary>
		public object CreateInstance(NAttributes attributes)
		{
			HNObject hValue;
			NResult.Check(NTypeCreateInstance(SafeHandle, attributes, out hValue));
			try
			{
				using (var value = FromHandle<NValue>(hValue))
				{
					// Clearing hValue hands ownership to value. The catch then disposes the raw
					// handle only if FromHandle itself threw.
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

		/// <summary>
		/// type is dereferenced directly, so null gives NullReferenceException rather than
		/// ArgumentNullException.
		/// </summary>
		public bool IsSubclassOf(NType type)
		{
			bool value;
			NResult.Check(NTypeIsSubclassOf(SafeHandle, type.SafeHandle, out value));
			return value;
		}

		public bool IsAssignableFrom(NType type)
		{
			bool value;
			NResult.Check(NTypeIsAssignableFrom(SafeHandle, type.SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// Unlike IsSubclassOf and IsAssignableFrom, a null argument is rejected explicitly with
		/// ArgumentNullException.
		/// </summary>
		public bool IsInstanceOfType(NObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException(nameof(obj));
			}
			bool value;
			NResult.Check(NTypeIsInstanceOfType(SafeHandle, obj.SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// Calls the native NTypeReset on obj through this type's handle. Null obj is rejected
		/// before the call.
		/// </summary>
		public void Reset(NObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException(nameof(obj));
			}
			NResult.Check(NTypeReset(SafeHandle, obj.SafeHandle));
		}

		/// <summary>
		/// The name wrapper is disposed right after the call, before the result is unwrapped,
		/// because only the returned handle is still needed.
		/// </summary>
		public object GetPropertyValue(NObject obj, string name)
		{
			HNObject hValue;
			using (var nName = new NStringWrapper(name))
			{
				NResult.Check(NTypeGetPropertyValueN(SafeHandle, ToHandle(obj), nName, out hValue));
			}
			try
			{
				using (var value = FromHandle<NValue>(hValue))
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

		/// <summary>
		/// Same flow as the non-generic overload, except that the native value is converted with
		/// ToType&lt;T&gt; instead of ToObject.
		/// </summary>
		public T GetPropertyValue<T>(NObject obj, string name)
		{
			HNObject hValue;
			using (var nName = new NStringWrapper(name))
			{
				NResult.Check(NTypeGetPropertyValueN(SafeHandle, ToHandle(obj), nName, out hValue));
			}
			try
			{
				using (var value = FromHandle<NValue>(hValue))
				{
					hValue = null;
					return value.ToType<T>();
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

		/// <summary>
		/// The managed value is boxed into a temporary NValue with FromObject. Both the boxed value
		/// and the name wrapper are disposed after the native call.
		/// </summary>
		public void SetPropertyValue(NObject obj, string name, object value)
		{
			using (var nName = new NStringWrapper(name))
			using (var nValue = NValue.FromObject(value))
			{
				NResult.Check(NTypeSetPropertyValueN(SafeHandle, ToHandle(obj), nName, ToHandle(nValue)));
			}
		}

		/// <summary>
		/// Uses NValue.FromType so the value is boxed from its static type T rather than from its
		/// runtime object.
		/// </summary>
		public void SetPropertyValue<T>(NObject obj, string name, T value)
		{
			using (var nName = new NStringWrapper(name))
			using (var nValue = NValue.FromType(value))
			{
				NResult.Check(NTypeSetPropertyValueN(SafeHandle, ToHandle(obj), nName, ToHandle(nValue)));
			}
		}

		/// <summary>
		/// Old-style typed parameters of a part of this type (of obj, or of the type itself when
		/// obj is null), read and written through NParameters.
		/// </summary>
		public object GetParameter(NObject obj, ushort partId, ushort parameterId)
		{
			return NParameters.GetValue(this, obj, partId, parameterId);
		}

		/// <summary>
		/// Typed variant that delegates to NParameters.GetValue&lt;T&gt;.
		/// </summary>
		public T GetParameter<T>(NObject obj, ushort partId, ushort parameterId)
		{
			return NParameters.GetValue<T>(this, obj, partId, parameterId);
		}

		/// <summary>
		/// Delegates the write to NParameters.SetValue with the same part and parameter
		/// identifiers.
		/// </summary>
		public void SetParameter(NObject obj, ushort partId, ushort parameterId, object value)
		{
			NParameters.SetValue(this, obj, partId, parameterId, value);
		}

		public void ResetPropertyValue(NObject obj, string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				NResult.Check(NTypeResetPropertyValueN(SafeHandle, ToHandle(obj), nName));
			}
		}

		/// <summary>
		/// Both objects are checked for null before the call. The native side copies property
		/// values from srcObject into dstObject according to this type.
		/// </summary>
		public void CopyPropertyValues(NObject dstObject, NObject srcObject)
		{
			if (dstObject == null)
			{
				throw new ArgumentNullException(nameof(dstObject));
			}
			if (srcObject == null)
			{
				throw new ArgumentNullException(nameof(srcObject));
			}
			NResult.Check(NTypeCopyPropertyValues(SafeHandle, dstObject.SafeHandle, srcObject.SafeHandle));
		}

		/// <summary>
		/// Fills properties from obj's property values. properties must not be null, while obj goes
		/// through ToHandle.
		/// </summary>
		public void CapturePropertyValues(NObject obj, NPropertyBag properties)
		{
			if (properties == null)
			{
				throw new ArgumentNullException(nameof(properties));
			}
			NResult.Check(NTypeCapturePropertyValues(SafeHandle, ToHandle(obj), properties.SafeHandle));
		}

		/// <summary>
		/// Positional call. ObjectArray turns the managed arguments into the native handle array,
		/// and disposing it after the call releases that array.
		/// </summary>
		public object InvokeMethod(NObject obj, string name, object[] parameters)
		{
			using (var nName = new NStringWrapper(name))
			using (var nParameters = new ObjectArray(parameters))
			{
				HNObject hValue;

				NResult.Check(NTypeInvokeMethodN(SafeHandle, ToHandle(obj), nName, nParameters.Ptr, nParameters.Length, out hValue));
				try
				{
					using (var value = FromHandle<NValue>(hValue))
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

		/// <summary>
		/// Named-argument call that passes the whole property bag handle. A null bag is rejected up
		/// front.
		/// </summary>
		public object InvokeMethod(NObject obj, string name, NPropertyBag parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException(nameof(parameters));
			}

			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeInvokeMethodWithPropertyBagN(SafeHandle, ToHandle(obj), nName, parameters.SafeHandle, out hValue));

				try
				{
					using (var value = FromHandle<NValue>(hValue))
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

		/// <summary>
		/// Passes the arguments as one string and leaves parsing to the native side.
		/// </summary>
		public object InvokeMethod(NObject obj, string name, string parameters)
		{
			using (var nName = new NStringWrapper(name))
			using (var nParameters = new NStringWrapper(parameters))
			{
				HNObject hValue;
				NResult.Check(NTypeInvokeMethodWithStringN(SafeHandle, ToHandle(obj), nName, nParameters, out hValue));
				try
				{
					using (var value = FromHandle<NValue>(hValue))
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

		/// <summary>
		/// Wraps the delegate, bound to obj, in a native callback value and passes it to the native
		/// side. The callback wrapper is disposed when this method returns.
		/// </summary>
		public void AddEventHandler(NObject obj, string name, Delegate value)
		{
			using (var nName = new NStringWrapper(name))
			using (var nCallback = NValue.FromDelegate(value, obj))
			{
				NResult.Check(NTypeAddEventHandlerN(SafeHandle, ToHandle(obj), nName, ToHandle(nCallback)));
			}
		}

		/// <summary>
		/// Builds a new callback wrapper from the same delegate and object, so the native removal
		/// receives a fresh handle rather than the one passed to AddEventHandler.
		/// </summary>
		public void RemoveEventHandler(NObject obj, string name, Delegate value)
		{
			using (var nName = new NStringWrapper(name))
			using (var nCallback = NValue.FromDelegate(value, obj))
			{
				NResult.Check(NTypeRemoveEventHandlerN(SafeHandle, ToHandle(obj), nName, ToHandle(nCallback)));
			}
		}

		/// <summary>
		/// The GetDeclared* lookups by name below share one pattern. They wrap the name, call the
		/// native lookup, and wrap the returned handle, disposing it only if wrapping throws.
		/// </summary>
		public NEnumConstantInfo GetDeclaredEnumConstant(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredEnumConstantWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NEnumConstantInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Fields are returned as NPropertyInfo, the same type GetDeclaredProperty returns.
		/// </summary>
		public NPropertyInfo GetDeclaredField(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredFieldWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NPropertyInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		public NConstantInfo GetDeclaredConstant(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredConstantWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NConstantInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		public NMethodInfo GetDeclaredMethod(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredMethodWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NMethodInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Returns every method with the given name, where GetDeclaredMethod returns a single
		/// method.
		/// </summary>
		public NMethodInfo[] GetDeclaredMethods(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				IntPtr arhValues;
				int valueCount;
				NResult.Check(NTypeGetDeclaredMethodsWithNameN(SafeHandle, nName, out arhValues, out valueCount));
				try
				{
					using (var aValue = new NObjectArray<NMethodInfo>(arhValues, valueCount))
					{
						// Zeroing the pointer and count hands the array to aValue, whose disposal
						// releases it. If ToArray throws, the catch passes an empty array to
						// UnrefArray and leaves the release to aValue.
						arhValues = IntPtr.Zero;
						valueCount = 0;
						return aValue.ToArray();
					}
				}
				catch
				{
					// This releases the native array directly only when the NObjectArray
					// constructor itself failed.
					UnrefArray(arhValues, valueCount);
					throw;
				}
			}
		}

		public NPropertyInfo GetDeclaredProperty(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredPropertyWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NPropertyInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		public NEventInfo GetDeclaredEvent(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredEventWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NEventInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		public NObjectPartInfo GetDeclaredPart(string name)
		{
			using (var nName = new NStringWrapper(name))
			{
				HNObject hValue;
				NResult.Check(NTypeGetDeclaredPartWithNameN(SafeHandle, nName, out hValue));
				try
				{
					return FromHandle<NObjectPartInfo>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Strict mapping with no array or nullable shape. An unregistered non-simple type gives
		/// null.
		/// </summary>
		public Type ToType()
			=> ToType(NAttributes.None, false);

		public Type ToType(NAttributes attributes, bool deepMap)
			=> ToType(this, attributes, deepMap);

		#endregion

		#region Properties

		/// <summary>
		/// Properties that return NType or NModule are fetched through GetObject on each access.
		/// The native getter is called every time rather than cached here.
		/// </summary>
		public NModule Module => GetObject<NModule>(NTypeGetModule, true);
		public string Name => GetString(NTypeGetNameN);
		public NType BaseType => GetObject<NType>(NTypeGetBaseType, true);
		/// <summary>
		/// The type's own code, as opposed to RootTypeCode. ToType switches on this value, so it
		/// decides the CLR mapping.
		/// </summary>
		public NTypeCode TypeCode
		{
			get
			{
				NTypeCode typeCode;
				NResult.Check(NTypeGetTypeCode(SafeHandle, out typeCode));
				return typeCode;
			}
		}
		/// <summary>
		/// RootType and RootTypeCode are read from separate native getters, NTypeGetRootType and
		/// NTypeGetRootTypeCode.
		/// </summary>
		public NType RootType => GetObject<NType>(NTypeGetRootType, true);
		public NTypeCode RootTypeCode
		{
			get
			{
				NTypeCode typeCode;
				NResult.Check(NTypeGetRootTypeCode(SafeHandle, out typeCode));
				return typeCode;
			}
		}

		/// <summary>
		/// The native size arrives as UIntPtr. The uint-to-int step is checked, so a size above
		/// int.MaxValue throws OverflowException instead of turning negative.
		/// </summary>
		public int ValueSize
		{
			get
			{
				UIntPtr value;
				NResult.Check(NTypeGetValueSize(SafeHandle, out value));
				return checked((int)(uint)value);
			}
		}

		/// <summary>
		/// Each boolean flag below makes one native query per read and throws through NResult.Check
		/// if the query fails.
		/// </summary>
		public bool IsBasic
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsBasic(SafeHandle, out value));
				return value;
			}
		}
		public bool IsPrimitive
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsPrimitive(SafeHandle, out value));
				return value;
			}
		}
		public bool IsEnum
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsEnum(SafeHandle, out value));
				return value;
			}
		}
		public bool IsStruct
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsStruct(SafeHandle, out value));
				return value;
			}
		}
		public bool IsHandle
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsHandle(SafeHandle, out value));
				return value;
			}
		}
		public bool IsCallback
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsCallback(SafeHandle, out value));
				return value;
			}
		}
		public bool IsObject
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsObject(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Returns the NAttributes flags reported by the native side. This is the same enum that
		/// ToType reads for its Array and Nullable flags.
		/// </summary>
		public NAttributes Attributes
		{
			get
			{
				NAttributes value;
				NResult.Check(NTypeGetAttributes(SafeHandle, out value));
				return value;
			}
		}
		public bool IsDisposable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsDisposable(SafeHandle, out value));
				return value;
			}
		}
		public bool IsPublic
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsPublic(SafeHandle, out value));
				return value;
			}
		}
		public bool IsStatic
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsStatic(SafeHandle, out value));
				return value;
			}
		}
		public bool IsSealed
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsSealed(SafeHandle, out value));
				return value;
			}
		}
		public bool IsAbstract
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsAbstract(SafeHandle, out value));
				return value;
			}
		}
		public bool IsDeprecated
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsDeprecated(SafeHandle, out value));
				return value;
			}
		}
		/// <summary>
		/// Returns the type named by the native NTypeGetUseInsteadType; IsDeprecated is a separate
		/// query.
		/// </summary>
		public NType UseInsteadType => GetObject<NType>(NTypeGetUseInsteadType, true);
		public bool IsEquatable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsEquatable(SafeHandle, out value));
				return value;
			}
		}
		public bool IsComparable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsComparable(SafeHandle, out value));
				return value;
			}
		}
		public bool IsParsable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsParsable(SafeHandle, out value));
				return value;
			}
		}
		public bool IsSignNeutral
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsSignNeutral(SafeHandle, out value));
				return value;
			}
		}
		public bool IsFlagsEnum
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsFlagsEnum(SafeHandle, out value));
				return value;
			}
		}
		public bool IsCloneable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsCloneable(SafeHandle, out value));
				return value;
			}
		}
		public bool IsMemorySerializable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsMemorySerializable(SafeHandle, out value));
				return value;
			}
		}
		public bool IsSerializable
		{
			get
			{
				bool value;
				NResult.Check(NTypeIsSerializable(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// OwnerType and EnumAlternative are fetched by GetObject like BaseType and Module.
		/// </summary>
		public NType OwnerType => GetObject<NType>(NTypeGetOwnerType, true);
		public bool HasOwnerType
		{
			get
			{
				bool value;
				NResult.Check(NTypeHasOwnerType(SafeHandle, out value));
				return value;
			}
		}

		public NType EnumAlternative => GetObject<NType>(NTypeGetEnumAlternative, true);

		/// <summary>
		/// The Declared* properties return the instances created in the constructor, so repeated
		/// reads give the same collection object.
		/// </summary>
		public DeclaredEnumConstantCollection DeclaredEnumConstants => this.declaredEnumConstants;

		public DeclaredFieldCollection DeclaredFields => this.declaredFields;

		public DeclaredConstantCollection DeclaredConstants => this.declaredConstants;

		public DeclaredConstructorCollection DeclaredConstructors => this.declaredConstructors;

		public DeclaredMethodCollection DeclaredMethods => this.declaredMethods;

		public DeclaredPropertyCollection DeclaredProperties => this.declaredProperties;

		public DeclaredEventCollection DeclaredEvents => this.declaredEvents;

		public DeclaredPartCollection DeclaredParts => this.declaredParts;

		#endregion

		#region Types

		/// <summary>
		/// Gives the base read-only collection three native accessors: count, item by index, and
		/// all items at once. It also reports Cache false and SupportsGetAllOut true to the base.
		/// The other Declared*Collection classes follow the same shape with their own imports.
		/// </summary>
		public sealed class DeclaredEnumConstantCollection : NObjectReadOnlyCollection<NEnumConstantInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredEnumConstantCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredEnumConstant(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredEnumConstants(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredEnumConstantCollection(NType owner)
				: base(owner)
			{
			}

			/// <summary>
			/// Receives the owner's handle from the base class and returns the raw status code,
			/// which this method does not check itself.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredEnumConstant(handle, index, out hValue);
			}

			/// <summary>
			/// Bulk fetch used because SupportsGetAllOut is true. It returns a native handle array
			/// with its count in one call.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredEnumConstants(handle, out arhValues, out valueCount);

			/// <summary>
			/// Supplies the element count through its own native call,
			/// NTypeGetDeclaredEnumConstantCount.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredEnumConstantCount(handle, out value);
			}

			/// <summary>
			/// Reports false to the base class for every instance, so this collection opts out of
			/// caching.
			/// </summary>
			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Exposes fields as NPropertyInfo items, matching GetDeclaredField.
		/// </summary>
		public sealed class DeclaredFieldCollection : NObjectReadOnlyCollection<NPropertyInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredFieldCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredField(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredFields(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredFieldCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredField(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredFields(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredFieldCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Same accessor pattern for declared constants, typed as NConstantInfo.
		/// </summary>
		public sealed class DeclaredConstantCollection : NObjectReadOnlyCollection<NConstantInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredConstantCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredConstant(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredConstants(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredConstantCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredConstant(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredConstants(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredConstantCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Constructors are exposed as NMethodInfo, the same item type as DeclaredMethodCollection,
		/// but are read through constructor-specific imports.
		/// </summary>
		public sealed class DeclaredConstructorCollection : NObjectReadOnlyCollection<NMethodInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredConstructorCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredConstructor(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredConstructors(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredConstructorCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredConstructor(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredConstructors(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredConstructorCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Lists every declared method. Overloads that share a name can also be fetched together
		/// with GetDeclaredMethods.
		/// </summary>
		public sealed class DeclaredMethodCollection : NObjectReadOnlyCollection<NMethodInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredMethodCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredMethod(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredMethods(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredMethodCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredMethod(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredMethods(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredMethodCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Same accessor pattern for declared properties. Items are NPropertyInfo, like those in
		/// DeclaredFieldCollection.
		/// </summary>
		public sealed class DeclaredPropertyCollection : NObjectReadOnlyCollection<NPropertyInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredPropertyCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredProperty(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredProperties(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredPropertyCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredProperty(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredProperties(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredPropertyCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Same accessor pattern for declared events, typed as NEventInfo.
		/// </summary>
		public sealed class DeclaredEventCollection : NObjectReadOnlyCollection<NEventInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredEventCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredEvent(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredEvents(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredEventCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredEvent(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredEvents(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredEventCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Same accessor pattern for declared parts, typed as NObjectPartInfo. GetDeclaredPart
		/// fetches a single part by name.
		/// </summary>
		public sealed class DeclaredPartCollection : NObjectReadOnlyCollection<NObjectPartInfo>
		{
			#region Native imports

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredPartCount(HNObject hType, out int value);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredPart(HNObject hType, int index, out HNObject hValue);

			[DllImport("NCore")]
			private static extern int NTypeGetDeclaredParts(HNObject hType, out IntPtr arhValues, out int valueCount);

			#endregion

			public DeclaredPartCollection(NType owner)
				: base(owner)
			{
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NTypeGetDeclaredPart(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
				=> NTypeGetDeclaredParts(handle, out arhValues, out valueCount);

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NTypeGetDeclaredPartCount(handle, out value);
			}

			protected override bool Cache
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		#endregion
	}
}
