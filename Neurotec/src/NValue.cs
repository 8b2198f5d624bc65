/*
 * Wraps native value objects behind handles and converts between them and managed values in both
 * directions. Values are created through P/Invoke entry points, and each status code goes to
 * NResult.Check before the new handle is wrapped; if wrapping throws, the handle is disposed. The
 * private FromObject picks a creation path from the managed type: rank-1 arrays, simple types,
 * existing native objects, registered enums and structs, callbacks, or a pointer that wraps any
 * other managed object. ToTypeInternal runs the reverse path, choosing a native type and reading
 * the value through the typed To* readers, the registered struct marshalling or object extraction,
 * and finally a duplicated handle. The static constructor registers NValue and two key/value pair
 * types with NTypeMap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec
{
	/// <summary>
	/// Managed wrapper for one native value handle. It implements IConvertible by sending each
	/// conversion to its own readers with default attributes and no format.
	/// </summary>
	public class NValue : NObject, IConvertible
	{
		/// <summary>
		/// Returns the native type handle for values. The static constructor and NativeType both
		/// use it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueTypeOf")]
		private static extern int NValueTypeOf(out HNObject hValue);

		/// <summary>
		/// All NValueCreate overloads bind to the same entry point. This one takes a raw buffer and
		/// is used for registered structs marshalled through a NativeArray. The ref overloads below
		/// pass one managed value by reference, and valueSize gives its byte count. Every call
		/// shown passes IntPtr.Zero for pHasValue.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, IntPtr pValue, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		/// <summary>
		/// Used for enums, which are stored as their Int32 value.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, [In]ref System.Int32 value, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		/// <summary>
		/// Used for TimeSpan and DateTime, which are passed as Int64 tick counts.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, [In]ref System.Int64 value, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, [In]ref NURational value, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, [In]ref NRational value, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, [In]ref NComplex value, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreate")]
		private static extern int NValueCreate(HNObject hType, [In]ref System.Guid value, UIntPtr valueSize, IntPtr pHasValue, NAttributes attributes, out HNObject hValue);

		/// <summary>
		/// Creates a value around an opaque pointer, with free, hash and equality callbacks.
		/// FromObject uses it as its last resort for managed objects that no other path handles.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateCustomN")]
		private static extern int NValueCreateCustomN(IntPtr value, HNCallback hFree, HNCallback hGetHashCode, HNCallback hEquals, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromByte")]
		private static extern int NValueCreateFromByte(System.Byte value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromSByte")]
		private static extern int NValueCreateFromSByte(System.SByte value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromUInt16")]
		private static extern int NValueCreateFromUInt16(System.UInt16 value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromInt16")]
		private static extern int NValueCreateFromInt16(System.Int16 value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromUInt32")]
		private static extern int NValueCreateFromUInt32(System.UInt32 value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromInt32")]
		private static extern int NValueCreateFromInt32(System.Int32 value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromUInt64")]
		private static extern int NValueCreateFromUInt64(System.UInt64 value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromInt64")]
		private static extern int NValueCreateFromInt64(System.Int64 value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromSingle")]
		private static extern int NValueCreateFromSingle(System.Single value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromDouble")]
		private static extern int NValueCreateFromDouble(System.Double value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromBoolean")]
		private static extern int NValueCreateFromBoolean([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]System.Boolean value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromSizeType")]
		private static extern int NValueCreateFromSizeType(System.UIntPtr value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromSSizeType")]
		private static extern int NValueCreateFromSSizeType(System.IntPtr value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromPointer")]
		private static extern int NValueCreateFromPointer(IntPtr value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromResult")]
		private static extern int NValueCreateFromResult(System.Int32 value, NAttributes attributes, out HNObject hValue);

		/// <summary>
		/// The ANSI and wide character creators both take a System.Char. Create(Char) chooses
		/// between them with NTypes.WCharApi.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromCharA", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		private static extern int NValueCreateFromCharA(System.Char value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromCharW", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern int NValueCreateFromCharW(System.Char value, NAttributes attributes, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromStringN")]
		private static extern int NValueCreateFromStringN(HNString hValue, NAttributes attributes, out HNObject hVal);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromObject")]
		private static extern int NValueCreateFromObject(HNObject hType, HNObject hValue, NAttributes attributes, out HNObject hVal);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueCreateFromCallback")]
		private static extern int NValueCreateFromCallback(HNObject hType, HNCallback hValue, NAttributes attributes, out HNObject hVal);

		/// <summary>
		/// Converts an existing native value to another native type, with optional format text. The
		/// public ChangeType overloads call it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueChangeType")]
		private static extern int NValueChangeType(HNObject hSrcValue, HNObject hType, NAttributes attributes, HNString hFormat, out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueGetValueType")]
		private static extern int NValueGetValueType(HNObject hValue, [Out]out HNObject hResult);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueGetAttributes")]
		private static extern int NValueGetAttributes(HNObject hValue, [Out]out NAttributes result);

		/// <summary>
		/// Returns the free callback attached to a value. IsWrapper compares it with the pointer
		/// free procedure to detect values built by the FromObject fallback.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueGetFree")]
		private static extern int NValueGetFree(HNObject hValue, [Out]out HNCallback hResult);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueGetPtr")]
		private static extern int NValueGetPtr(HNObject hValue, [Out]out IntPtr result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueGetSize")]
		private static extern int NValueGetSize(HNObject hValue, [Out]out UIntPtr result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueGetTypeCode")]
		private static extern int NValueGetTypeCode(HNObject hValue, [Out]out NTypeCode result);

		/// <summary>
		/// NValueToValue mirrors NValueCreate: a target type handle, attributes, format, and an
		/// output buffer with its byte size.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, IntPtr pResult, UIntPtr resultSize);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out System.Int32 result, UIntPtr resultSize);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out System.Int64 result, UIntPtr resultSize);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out NURational result, UIntPtr resultSize);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out NRational result, UIntPtr resultSize);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out NComplex result, UIntPtr resultSize);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToValue")]
		private static extern int NValueToValue(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out System.Guid result, UIntPtr resultSize);

		/// <summary>
		/// Typed readers. Each converts the stored value into one managed primitive, with format
		/// text passed as a native string handle.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToByte")]
		private static extern int NValueToByte(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Byte result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToSByte")]
		private static extern int NValueToSByte(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.SByte result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToUInt16")]
		private static extern int NValueToUInt16(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.UInt16 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToInt16")]
		private static extern int NValueToInt16(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Int16 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToUInt32")]
		private static extern int NValueToUInt32(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.UInt32 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToInt32")]
		private static extern int NValueToInt32(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Int32 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToUInt64")]
		private static extern int NValueToUInt64(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.UInt64 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToInt64")]
		private static extern int NValueToInt64(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Int64 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToSingle")]
		private static extern int NValueToSingle(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Single result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToDouble")]
		private static extern int NValueToDouble(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Double result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToBoolean")]
		private static extern int NValueToBoolean(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Boolean result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToSizeType")]
		private static extern int NValueToSizeType(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.UIntPtr result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToSSizeType")]
		private static extern int NValueToSSizeType(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.IntPtr result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToPointer")]
		private static extern int NValueToPointer(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out IntPtr result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToResult")]
		private static extern int NValueToResult(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Int32 result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToCharA", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
		private static extern int NValueToCharA(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Char result);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToCharW", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		private static extern int NValueToCharW(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out System.Char result);

		/// <summary>
		/// Returns a native string handle. ToString copies it into a managed string and then
		/// disposes it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToString")]
		private static extern int NValueToString(HNObject hValue, NAttributes attributes, HNString hFormat, [Out]out HNString hResult);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NValueToObject")]
		private static extern int NValueToObject(HNObject hValue, HNObject hType, NAttributes attributes, HNString hFormat, [Out]out HNObject hResult);

		/// <summary>
		/// Native type handles for the two pair types that the static constructor registers.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NKeyValuePairTypeOf")]
		private static extern int NKeyValuePairTypeOf(out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NCore", EntryPoint = "NNameValuePairTypeOf")]
		private static extern int NNameValuePairTypeOf(out HNObject hValue);

		/// <summary>
		/// Each Create helper calls the matching native constructor and checks its status, so a
		/// failure throws before any wrapper exists. The raw handle goes to the protected
		/// constructor through the chained public constructors.
		/// </summary>
		private static HNObject Create(System.Byte value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromByte(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.SByte value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromSByte(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.UInt16 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromUInt16(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.Int16 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromInt16(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.UInt32 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromUInt32(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.Int32 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromInt32(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.UInt64 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromUInt64(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.Int64 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromInt64(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.Single value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromSingle(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.Double value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromDouble(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.Boolean value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromBoolean(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.UIntPtr value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromSizeType(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		private static HNObject Create(System.IntPtr value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromSSizeType(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		/// <summary>
		/// NTypes.WCharApi selects the wide or ANSI entry point. Both receive the same managed
		/// char.
		/// </summary>
		private static HNObject Create(System.Char value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NTypes.WCharApi ?
				NValueCreateFromCharW(value, attributes, out hValue) :
				NValueCreateFromCharA(value, attributes, out hValue);
			NResult.Check(result);
			return hValue;
		}

		/// <summary>
		/// Wraps the delegate in a native callback bound to the optional target, then builds a
		/// callback value from it. The local callback handle is disposed when the using block ends,
		/// after the value has been created. The Cache bit is always cleared from the attributes
		/// here.
		/// </summary>
		private static NValue FromDelegate(NCallbackTypeReg typeReg, Delegate value, NAttributes attributes, NObject target)
		{
			using (HNCallback hCallback = NTypes.CreateCallback(typeReg.Callback, target, value))
			{
				HNObject hValue;
				int result = NValueCreateFromCallback(typeReg.TypeHandle, hCallback, attributes & ~NAttributes.Cache, out hValue);
				NResult.Check(result);
				try
				{
					// If the wrapper constructor throws, the catch disposes the new handle so it
					// is not left without an owner.
					return new NValue(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Core conversion from a managed object. The order is: null returns null, then rank-1
		/// arrays, simple types, native objects, registered enums and structs, callbacks, and
		/// finally the pointer wrapper. When type is given, it decides the path instead of the
		/// runtime type.
		/// </summary>
		private static NValue FromObject(System.Type type, object value, NAttributes attributes, bool autoAttributes)
		{
			if (value == null)
				return null;

			// With no explicit type, the runtime type drives dispatch. A boxed int therefore takes
			// the Int32 path.
			if (type == null)
				type = value.GetType();

			if (type.IsArray)
			{
				System.Array array = (System.Array)value;
				// Only single-dimension arrays go to NArray. A two-dimensional array skips this
				// branch and continues through the checks below, ending in the pointer wrapper
				// unless NTypeMap handles it.
				if (array.Rank == 1)
					return NArray.FromArray(type.GetElementType(), array, attributes, autoAttributes);
			}
			// Simple types map directly to native creators. Each cast unboxes value to exactly the
			// tested type, so value must match type.
			if (NTypeMap.IsSimple(type))
			{
				if (type == typeof(System.Byte))
					return new NValue((System.Byte)value, attributes);
				if (type == typeof(System.SByte))
					return new NValue((System.SByte)value, attributes);
				if (type == typeof(System.UInt16))
					return new NValue((System.UInt16)value, attributes);
				if (type == typeof(System.Int16))
					return new NValue((System.Int16)value, attributes);
				if (type == typeof(System.UInt32))
					return new NValue((System.UInt32)value, attributes);
				if (type == typeof(System.Int32))
					return new NValue((System.Int32)value, attributes);
				if (type == typeof(System.UInt64))
					return new NValue((System.UInt64)value, attributes);
				if (type == typeof(System.Int64))
					return new NValue((System.Int64)value, attributes);
				if (type == typeof(System.Single))
					return new NValue((System.Single)value, attributes);
				if (type == typeof(System.Double))
					return new NValue((System.Double)value, attributes);
				if (type == typeof(System.Boolean))
					return new NValue((System.Boolean)value, attributes);
				if (type == typeof(System.Char))
					return new NValue((System.Char)value, attributes);
				// Strings go through FromString, not a Create helper, because the text has to be
				// wrapped in a native string first.
				if (type == typeof(System.String))
					return FromString((System.String)value, attributes);
				if (type == typeof(System.UIntPtr))
					return new NValue((System.UIntPtr)value, attributes);
				if (type == typeof(System.IntPtr))
					return new NValue((System.IntPtr)value, attributes);
				// A TimeSpan is stored as its Int64 tick count, 8 bytes, under the native time
				// span type. The Cache bit is stripped, as on every typed NValueCreate path.
				if (type == typeof(System.TimeSpan))
				{
					System.TimeSpan tsValue = (System.TimeSpan)value;
					Int64 ticks = tsValue.Ticks;
					HNObject hValue;
					int result = NValueCreate(NTypes.NTimeSpanNativeType.SafeHandle, ref ticks, new UIntPtr(sizeof(Int64)), IntPtr.Zero,
						attributes & ~NAttributes.Cache, out hValue);
					NResult.Check(result);
					try
					{
						// FromHandle wraps the new handle. The catch disposes the handle if
						// wrapping fails.
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
				// DateTime kind and attributes are aligned in one of two directions, depending on
				// autoAttributes.
				if (type == typeof(System.DateTime))
				{
					System.DateTime dtValue = (System.DateTime)value;
					// Automatic mode infers attributes from Kind: Utc adds Global, Local adds
					// Local, and Unspecified adds neither. For example,
					// FromObject(DateTime.UtcNow) stores the value with Global.
					if (autoAttributes)
					{
						switch (dtValue.Kind)
						{
							case System.DateTimeKind.Utc:
								attributes |= NAttributes.Global;
								break;
							case System.DateTimeKind.Local:
								attributes |= NAttributes.Local;
								break;
						}
					}
					else
					{
						// With explicit attributes, the ticks are shifted to match them. Local is
						// tested first, so it wins if both bits are set. By .NET rules,
						// ToLocalTime treats an Unspecified value as UTC and ToUniversalTime
						// treats it as local time.
						if ((attributes & NAttributes.Local) == NAttributes.Local)
							dtValue = dtValue.ToLocalTime();
						else if ((attributes & NAttributes.Global) == NAttributes.Global)
							dtValue = dtValue.ToUniversalTime();
					}
					// Only the tick count crosses to native code. The Kind survives only through
					// the Local or Global attribute bits.
					System.Int64 ticks = dtValue.Ticks;
					HNObject hValue;
					int result = NValueCreate(NTypes.NDateTimeNativeType.SafeHandle, ref ticks, new UIntPtr(sizeof(Int64)), IntPtr.Zero,
						attributes & ~NAttributes.Cache, out hValue);
					NResult.Check(result);
					try
					{
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
				// The Guid is passed by reference as its 16 bytes under the native Guid type.
				if (type == typeof(System.Guid))
				{
					System.Guid guidValue = (System.Guid)value;
					HNObject hValue;
					int result = NValueCreate(NTypes.NGuidNativeType.SafeHandle, ref guidValue, new UIntPtr(16), IntPtr.Zero,
						attributes & ~NAttributes.Cache, out hValue);
					NResult.Check(result);
					try
					{
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
				// Both rational types are passed with a size of 8 bytes under their own NativeType
				// handles.
				if (type == typeof(NURational))
				{
					NURational ratValue = (NURational)value;
					HNObject hValue;
					int result = NValueCreate(NURational.NativeType.SafeHandle, ref ratValue, new UIntPtr(8), IntPtr.Zero,
						attributes & ~NAttributes.Cache, out hValue);
					NResult.Check(result);
					try
					{
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
				if (type == typeof(NRational))
				{
					NRational ratValue = (NRational)value;
					HNObject hValue;
					int result = NValueCreate(NRational.NativeType.SafeHandle, ref ratValue, new UIntPtr(8), IntPtr.Zero,
						attributes & ~NAttributes.Cache, out hValue);
					NResult.Check(result);
					try
					{
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
				// NComplex is passed with a size of 16 bytes.
				if (type == typeof(NComplex))
				{
					NComplex cplxValue = (NComplex)value;
					HNObject hValue;
					int result = NValueCreate(NComplex.NativeType.SafeHandle, ref cplxValue, new UIntPtr(16), IntPtr.Zero,
						attributes & ~NAttributes.Cache, out hValue);
					NResult.Check(result);
					try
					{
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
			}
			// For managed wrappers of native objects, a value or array is already a value. Its
			// handle is duplicated and wrapped again, so the result is a second managed wrapper
			// and the caller's object stays usable.
			if (NTypeMap.IsNObject(type))
			{
				NObject nvalue = (NObject)value;
				NType nativeType = nvalue.GetNativeType();
				if (nativeType.TypeCode == NTypeCode.Value || nativeType.TypeCode == NTypeCode.Array)
				{
					HNObject hValue = nvalue.SafeHandle.Duplicate();
					try
					{
						return FromHandle<NValue>(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
				// Any other native object is boxed as a value of its own native type. The NType
				// overload may add Cache under automatic attributes.
				return FromObject(nativeType, nvalue, attributes, autoAttributes);
			}
			// Looks up a registration for the managed type. valueType stays null when there is
			// none, and every later use of valueType first checks that typeReg is not null.
			NTypeReg typeReg = NTypeMap.Get(type);
			NType valueType = typeReg != null ? FromHandle<NType>(typeReg.TypeHandle.DangerousGetHandle(), false, true) : null;
			// Covers registered types that are neither handles nor primitives: enums and plain or
			// disposable structs.
			if (typeReg != null && !valueType.IsHandle && !valueType.IsPrimitive)
			{
				{
					if (valueType.IsEnum)
					{
						// Enums are stored as Int32 through Convert.ToInt32. An enum value outside
						// the Int32 range, such as a ulong member above int.MaxValue, makes
						// Convert throw OverflowException.
						System.Int32 intValue = System.Convert.ToInt32(value);
						HNObject hValue;
						int result = NValueCreate(valueType.SafeHandle, ref intValue, new UIntPtr(sizeof(Int32)), IntPtr.Zero,
							attributes & ~NAttributes.Cache, out hValue);
						NResult.Check(result);
						try
						{
							return new NValue(hValue);
						}
						catch
						{
							hValue.Dispose();
							throw;
						}
					}
					// The cast assumes a type flagged as disposable was registered with a
					// NDisposableTypeReg.
					NDisposableTypeReg disposableTypeReg = valueType.IsDisposable ? (NDisposableTypeReg)typeReg : null;
					// The struct is placed in a one-element array so the NativeArray helpers can
					// marshal it. Ptr and NativeSize then describe that one native element.
					System.Array source = System.Array.CreateInstance(type, 1);
					source.SetValue(value, 0);
					Neurotec.Interop.NativeArray nativeArray =
						disposableTypeReg == null
						? (Neurotec.Interop.NativeArray)new ValueTypeArray(source)
						: new DisposableValueTypeArray(disposableTypeReg.Type, disposableTypeReg.ValueType, disposableTypeReg.Create, disposableTypeReg.ToStruct, disposableTypeReg.Dispose, source);
					// The native buffer is disposed when the using block ends, after NValueCreate
					// has used it.
					using (nativeArray)
					{
						HNObject hValue;
						int result = NValueCreate(valueType.SafeHandle, nativeArray.Ptr, nativeArray.NativeSize, IntPtr.Zero,
							attributes & ~NAttributes.Cache, out hValue);
						NResult.Check(result);
						try
						{
							return new NValue(hValue);
						}
						catch
						{
							hValue.Dispose();
							throw;
						}
					}
				}
			}
			// Registered callback types become callback values without a target object.
			if (typeReg != null
				&& valueType.IsCallback
				)
			{
				return FromDelegate((NCallbackTypeReg)typeReg, (Delegate)value, attributes, null);
			}
			// Fallback for any other managed object: a pointer standing for the object, wrapped
			// with the pointer free, hash and equality procedures. IsWrapper and ToTypeInternal
			// later recognise values made this way.
			IntPtr ptr = NTypes.GetPointerForObject(value);
			try
			{
				using (HNCallback hFree = NTypes.CreateCallback(NTypes.pointerFreeProc, (object)null))
				using (HNCallback hGetHC = NTypes.CreateCallback(NTypes.pointerGetHashCodeProc, (object)null))
				using (HNCallback hEquals = NTypes.CreateCallback(NTypes.pointerEqualsProc, (object)null))
				{
					HNObject hValue;
					int result = NValueCreateCustomN(ptr, hFree, hGetHC, hEquals, attributes, out hValue);
					// ptr is cleared right after the native call, before the status check. From
					// then on the finally block frees nothing; it frees the pointer only when a
					// callback creation throws before the call.
					ptr = IntPtr.Zero;
					NResult.Check(result);

					try
					{
						return new NValue(hValue);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
			}
			finally
			{
				NTypes.FreeObjectPointer(ptr);
			}
		}

		/// <summary>
		/// Boxes a native object under an explicit native type. A null type throws
		/// ArgumentNullException.
		/// </summary>
		private static NValue FromObject(NType type, NObject value, NAttributes attributes, bool autoAttributes)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			// In automatic mode, a registered handle adds the Cache bit. With explicit attributes,
			// the bits are used exactly as given.
			if (autoAttributes && value != null && value.SafeHandle.IsRegistered)
				attributes |= NAttributes.Cache;

			HNObject hValue;
			int result = NValueCreateFromObject(type.SafeHandle, ToHandle(value), attributes, out hValue);
			NResult.Check(result);
			try
			{
				return FromHandle<NValue>(hValue);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		/// <summary>
		/// With explicit attributes, automatic inference is off: FromObject(DateTime.UtcNow,
		/// NAttributes.None) gets no Global bit and its ticks are not shifted.
		/// </summary>
		public static NValue FromObject(System.Object value, NAttributes attributes)
		{
			return FromObject(null, value, attributes, false);
		}

		/// <summary>
		/// With no attributes, automatic inference is on, as in the DateTime and registered-handle
		/// cases above.
		/// </summary>
		public static NValue FromObject(System.Object value)
		{
			return FromObject(null, value, NAttributes.None, true);
		}

		/// <summary>
		/// Dispatch uses the static type T, not value.GetType(). FromType&lt;int&gt;(5) therefore
		/// takes the Int32 path even though the argument is boxed inside FromObject.
		/// </summary>
		public static NValue FromType<T>(T value, NAttributes attributes)
		{
			return FromObject(typeof(T), value, attributes, false);
		}

		public static NValue FromType<T>(T value)
		{
			return FromObject(typeof(T), value, NAttributes.None, true);
		}

		/// <summary>
		/// Stores the raw address as a native pointer value, with no free callback. This differs
		/// from the FromObject fallback, which attaches the pointer free procedure.
		/// </summary>
		public static NValue FromPointer(System.IntPtr value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromPointer(value, attributes, out hValue);
			NResult.Check(result);
			try
			{
				return FromHandle<NValue>(hValue);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		public static NValue FromPointer(System.IntPtr value)
		{
			return FromPointer(value, NAttributes.None);
		}

		/// <summary>
		/// Stores an Int32 as a native result-code value, not as a plain integer.
		/// </summary>
		public static NValue FromResult(System.Int32 value, NAttributes attributes)
		{
			HNObject hValue;
			int result = NValueCreateFromResult(value, attributes, out hValue);
			NResult.Check(result);
			try
			{
				return FromHandle<NValue>(hValue);
			}
			catch
			{
				hValue.Dispose();
				throw;
			}
		}

		public static NValue FromResult(System.Int32 value)
		{
			return FromResult(value, NAttributes.None);
		}

		/// <summary>
		/// The managed string is wrapped in a native string for the call and released after the
		/// value is created.
		/// </summary>
		public static NValue FromString(string value, NAttributes attributes)
		{
			using (Neurotec.Interop.NStringWrapper nsValue = new Neurotec.Interop.NStringWrapper(value))
			{
				HNObject hValue;
				int result = NValueCreateFromStringN(nsValue, attributes, out hValue);
				NResult.Check(result);
				try
				{
					return FromHandle<NValue>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		public static NValue FromString(string value)
		{
			return FromString(value, NAttributes.None);
		}

		/// <summary>
		/// As with the other FromObject overloads, explicit attributes are used as given and the
		/// attribute-less form turns on automatic Cache handling.
		/// </summary>
		public static NValue FromObject(NType type, NObject value, NAttributes attributes)
		{
			return FromObject(type, value, attributes, false);
		}

		public static NValue FromObject(NType type, NObject value)
		{
			return FromObject(type, value, NAttributes.None, true);
		}

		/// <summary>
		/// Public entry for delegates. A null delegate returns null, and a delegate type with no
		/// registered native callback type throws ArgumentException.
		/// </summary>
		public static NValue FromDelegate(Delegate value, NAttributes attributes, NObject target)
		{
			if (value == null)
				return null;

			// The registration is looked up by the delegate's runtime type and then cast to
			// NCallbackTypeReg for the private overload.
			NTypeReg typeReg = NTypeMap.Get(value.GetType());
			if (typeReg == null)
				throw new ArgumentException("No native callback type found for the specified delegate type");

			return FromDelegate((NCallbackTypeReg)typeReg, value, attributes, target);
		}

		public static NValue FromDelegate(Delegate value, NObject target)
		{
			return FromDelegate(value, NAttributes.None, target);
		}

		public static NValue FromDelegate(Delegate value, NAttributes attributes)
		{
			return FromDelegate(value, attributes, null);
		}

		public static NValue FromDelegate(Delegate value)
		{
			return FromDelegate(value, NAttributes.None);
		}

		/// <summary>
		/// Conversion done entirely in native code into a new value of the target type. A null type
		/// throws, and format passes through a native string wrapper that is released after the
		/// call.
		/// </summary>
		public static NValue ChangeType(NValue srcValue, NType type, NAttributes attributes, string format)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				HNObject hValue;
				int result = NValueChangeType(ToHandle(srcValue), type.SafeHandle, attributes, nsFormat, out hValue);
				NResult.Check(result);
				try
				{
					return FromHandle<NValue>(hValue);
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
		}

		public static NValue ChangeType(NValue srcValue, NType type, NAttributes attributes)
		{
			return ChangeType(srcValue, type, attributes, null);
		}

		public static NValue ChangeType(NValue srcValue, NType type)
		{
			return ChangeType(srcValue, type, NAttributes.None, null);
		}

		/// <summary>
		/// Static form of ToObject that returns null for a null value instead of throwing.
		/// </summary>
		public static System.Object ToObject(NValue value)
		{
			if (value == null)
				return null;

			return value.ToObject();
		}

		/// <summary>
		/// Registers NValue with NTypeMap, with a factory that wraps handles of the native value
		/// type, and passes NArray and NPropertyBag as further types. It also registers the two
		/// KeyValuePair shapes as disposable mappings, so NTypeMap lookups can find them.
		/// </summary>
		static NValue()
		{
			NTypeMap.Add(NValueTypeOf, typeof(NValue), (Neurotec.Interop.HNObject h) => { return new NValue(h); }, typeof(NArray), typeof(NPropertyBag));
			NTypeMap.AddDisposable(NKeyValuePairTypeOf, typeof(KeyValuePair<System.Object, System.Object>), typeof(NKeyValuePair_), Type.EmptyTypes);
			NTypeMap.AddDisposable(NNameValuePairTypeOf, typeof(KeyValuePair<string, System.Object>), typeof(NNameValuePair_), Type.EmptyTypes);
		}

		/// <summary>
		/// Each of these static properties returns the native type through the matching TypeOf
		/// entry point.
		/// </summary>
		public static NType NativeType
		{
			get { return GetObject<NType>(NValueTypeOf, true); }
		}

		public static NType KeyValuePairNativeType
		{
			get { return GetObject<NType>(NKeyValuePairTypeOf, true); }
		}

		public static NType NameValuePairNativeType
		{
			get { return GetObject<NType>(NNameValuePairTypeOf, true); }
		}

		/// <summary>
		/// Wraps a handle that is already created. The base class receives it, and the Create
		/// helpers, the factories and the NTypeMap registration all construct through it.
		/// </summary>
		protected NValue(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Every constructor without attributes chains to its attribute form with NAttributes.None.
		/// That form gets its handle from the matching Create helper.
		/// </summary>
		public NValue(System.Byte value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Byte value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.SByte value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.SByte value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.UInt16 value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.UInt16 value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.Int16 value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Int16 value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.UInt32 value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.UInt32 value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.Int32 value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Int32 value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.UInt64 value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.UInt64 value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.Int64 value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Int64 value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.Single value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Single value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.Double value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Double value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.Boolean value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Boolean value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.UIntPtr value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.UIntPtr value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		public NValue(System.IntPtr value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.IntPtr value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		/// <summary>
		/// Char values use the wide or ANSI creator, chosen at run time by NTypes.WCharApi in
		/// Create.
		/// </summary>
		public NValue(System.Char value)
			: this(value, NAttributes.None)
		{
		}

		public NValue(System.Char value, NAttributes attributes)
			: this(Create(value, attributes))
		{
		}

		#region Values

		/// <summary>
		/// Central managed conversion. It returns the wrapped object for pointer wrappers;
		/// otherwise it picks a native type, reads through the typed readers, registered enum or
		/// struct marshalling, or object extraction, and falls back to a new NValue. The last step
		/// runs Convert.ChangeType when the requested type could not be produced directly.
		/// </summary>
		protected virtual object ToTypeInternal(Type type, NAttributes attributes, string format)
		{
			bool changeType = false;
			object value = null;
			// Wrapped values hold a managed object behind a pointer. That object is returned
			// directly, and converted only when a type was requested and the object is not of it.
			if (IsWrapper)
			{
				// The stored pointer is turned back into the original managed object. Only a
				// non-null object of the wrong type sets changeType; otherwise it is returned as
				// is.
				value = NTypes.GetObjectFromPointer(ToPointer());
				if (value != null && type != null && !type.IsInstanceOfType(value))
				{
					changeType = true;
				}
			}
			if (value == null)
			{
				NType nativeType;
				if (type != null)
				{
					// With a requested type, the native counterpart is looked up. If there is
					// none, the value's own type is read and changeType lets Convert finish the
					// conversion. For example, a stored Double read for a type with no native
					// mapping is read as Double and then converted.
					nativeType = NType.ToNativeType(type, attributes, false);
					if (nativeType == null)
					{
						changeType = true;
						nativeType = ValueType;
					}
				}
				else
				{
					nativeType = ValueType;
				}
				// For simple native types, the switch dispatches on the type code and reads
				// through the typed reader or NValueToValue for that type.
				if (NTypeMap.IsSimple(nativeType))
				{
					switch (nativeType.TypeCode)
					{
						case NTypeCode.Byte:
							value = ToByte(attributes, format);
							break;
						case NTypeCode.SByte:
							value = ToSByte(attributes, format);
							break;
						case NTypeCode.UInt16:
							value = ToUInt16(attributes, format);
							break;
						case NTypeCode.Int16:
							value = ToInt16(attributes, format);
							break;
						case NTypeCode.UInt32:
							value = ToUInt32(attributes, format);
							break;
						case NTypeCode.Int32:
							value = ToInt32(attributes, format);
							break;
						case NTypeCode.UInt64:
							value = ToUInt64(attributes, format);
							break;
						case NTypeCode.Int64:
							value = ToInt64(attributes, format);
							break;
						case NTypeCode.Single:
							value = ToSingle(attributes, format);
							break;
						case NTypeCode.Double:
							value = ToDouble(attributes, format);
							break;
						case NTypeCode.Boolean:
							value = ToBoolean(attributes, format);
							break;
						case NTypeCode.SizeType:
							value = ToUIntPtr(attributes, format);
							break;
						case NTypeCode.SSizeType:
							value = ToIntPtr(attributes, format);
							break;
						case NTypeCode.Pointer:
							value = ToPointer(attributes, format);
							break;
						case NTypeCode.Result:
							value = ToResult(attributes, format);
							break;
						// Both character codes read through ToChar, which picks the wide or ANSI
						// reader by NTypes.WCharApi, not by the stored code.
						case NTypeCode.AChar:
						case NTypeCode.WChar:
							value = ToChar(attributes, format);
							break;
						case NTypeCode.String:
							value = ToString(attributes, format);
							break;
						// TimeSpan is read as an Int64 tick count in an 8-byte buffer and rebuilt
						// from it.
						case NTypeCode.TimeSpan:
							{
								Int64 tsTicks_;
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out tsTicks_, new UIntPtr(sizeof(Int64)));
									NResult.Check(result);
								}
								value = new System.TimeSpan(tsTicks_);
							}
							break;
						// The DateTime Kind comes from the attributes passed in: Local gives
						// Local, then Global gives Utc, and otherwise Unspecified. ToObject passes
						// the value's own Attributes, so a value created from a UTC DateTime with
						// automatic attributes comes back with Kind Utc.
						case NTypeCode.DateTime:
							{
								Int64 dtTicks_;
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out dtTicks_, new UIntPtr(sizeof(Int64)));
									NResult.Check(result);
								}
								value = new System.DateTime(dtTicks_,
									(attributes & NAttributes.Local) == NAttributes.Local ? DateTimeKind.Local : ((attributes & NAttributes.Global) == NAttributes.Global ? DateTimeKind.Utc : DateTimeKind.Unspecified));
							}
							break;
						// The rational, complex and Guid reads use the same buffer sizes as their
						// creation paths: 8, 8, 16 and 16 bytes.
						case NTypeCode.URational:
							{
								NURational ratValue_;
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out ratValue_, new UIntPtr(8));
									NResult.Check(result);
								}
								value = ratValue_;
							}
							break;
						case NTypeCode.Rational:
							{
								NRational ratValue_;
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out ratValue_, new UIntPtr(8));
									NResult.Check(result);
								}
								value = ratValue_;
							}
							break;
						case NTypeCode.Complex:
							{
								NComplex cplxValue_;
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out cplxValue_, new UIntPtr(16));
									NResult.Check(result);
								}
								value = cplxValue_;
							}
							break;
						case NTypeCode.Guid:
							{
								System.Guid guidValue_;
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out guidValue_, new UIntPtr(16));
									NResult.Check(result);
								}
								value = guidValue_;
							}
							break;
					}
				}
				// Reached when the native type is not simple or no switch case matched.
				if (value == null)
				{
					// Object-typed native values are extracted as NObject through ToObject(NType).
					if (nativeType.IsObject)
					{
						value = this.ToObject(nativeType, attributes, format);
					}
					else if (!nativeType.IsHandle)
					{
						// The registry is searched with the managed type as a hint. If the
						// registration's native type handle differs from the chosen one, the
						// registered NType replaces it, so the read uses the layout the registry
						// expects.
						NTypeReg typeReg = NTypeMap.Get(nativeType.SafeHandle, type);
						if (typeReg != null)
						{
							if (nativeType.SafeHandle.DangerousGetHandle() != typeReg.TypeHandle.DangerousGetHandle())
							{
								nativeType = FromHandle<NType>(typeReg.TypeHandle.DangerousGetHandle(), false, true);
							}
							// Enums are read as Int32 and boxed as the registered managed enum.
							// The method returns at once and skips the changeType step.
							if (nativeType.IsEnum)
							{
								System.Int32 intValue; 
								using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
								{
									int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, out intValue, new UIntPtr(sizeof(Int32)));
									NResult.Check(result);
								}
								return Enum.ToObject(typeReg.Type, intValue);
							}
							{
								// Structs are read into a one-element native buffer, of the
								// disposable kind when the type is flagged as disposable, and
								// ToValue turns it into the managed value.
								NDisposableTypeReg disposableTypeReg = nativeType.IsDisposable ? (NDisposableTypeReg)typeReg : null;
								Neurotec.Interop.NativeArray nativeArray = disposableTypeReg == null
									? (Neurotec.Interop.NativeArray)new ValueTypeArray(typeReg.Type, 1)
									: new DisposableValueTypeArray(disposableTypeReg.Type, disposableTypeReg.ValueType, disposableTypeReg.ToStruct, disposableTypeReg.Dispose, 1, true);
								using (nativeArray)
								{
									using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
									{
										int result = NValueToValue(SafeHandle, nativeType.SafeHandle, attributes, nsFormat, nativeArray.Ptr, nativeArray.NativeSize);
										NResult.Check(result);
									}
									value = nativeArray.ToValue();
								}
							}
						}
					}
				}
				// When nothing else produced a value, the result is a second NValue over a
				// duplicated handle to the same native value. The duplicate is disposed if
				// wrapping fails.
				if (value == null)
				{
					HNObject hValue = SafeHandle.Duplicate();
					try
					{
						value = FromHandle<NValue>(hValue);
					}
					catch (Exception)
					{
						hValue.Dispose();
						throw;
					}
				}
			}
			// Convert.ChangeType throws InvalidCastException when the value does not implement
			// IConvertible. It can also throw OverflowException when the target type cannot hold
			// the value. It converts to no enum, so an enum without a native type is made from
			// its value.
			if (changeType)
				value = type.IsEnum && value != null ? Enum.ToObject(type, value) : System.Convert.ChangeType(value, type);
			return value;
		}

		/// <summary>
		/// Maps the native type code to System.TypeCode for IConvertible. Both character codes
		/// become Char, and every unlisted code, including TimeSpan, Guid, the rationals and
		/// Complex, reports Object.
		/// </summary>
		protected virtual TypeCode GetTypeCode()
		{
			switch (TypeCode)
			{
				case NTypeCode.Byte: return System.TypeCode.Byte;
				case NTypeCode.SByte: return System.TypeCode.SByte;
				case NTypeCode.UInt16: return System.TypeCode.UInt16;
				case NTypeCode.Int16: return System.TypeCode.Int16;
				case NTypeCode.UInt32: return System.TypeCode.UInt32;
				case NTypeCode.Int32: return System.TypeCode.Int32;
				case NTypeCode.UInt64: return System.TypeCode.UInt64;
				case NTypeCode.Int64: return System.TypeCode.Int64;
				case NTypeCode.Single: return System.TypeCode.Single;
				case NTypeCode.Double: return System.TypeCode.Double;
				case NTypeCode.Boolean: return System.TypeCode.Boolean;
				case NTypeCode.AChar: return System.TypeCode.Char;
				case NTypeCode.WChar: return System.TypeCode.Char;
				case NTypeCode.String: return System.TypeCode.String;
				case NTypeCode.DateTime: return System.TypeCode.DateTime;
				default: return System.TypeCode.Object;
			}
		}

		/// <summary>
		/// Converts to the natural managed type with the value's own attributes and no format.
		/// </summary>
		public object ToObject()
		{
			return this.ToTypeInternal(null, Attributes, null);
		}

		/// <summary>
		/// A null target type throws here. ToObject reaches ToTypeInternal with a null type on
		/// purpose.
		/// </summary>
		public object ToType(Type type, NAttributes attributes, string format)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			return this.ToTypeInternal(type, attributes, format);
		}

		public object ToType(Type type, NAttributes attributes)
		{
			return ToType(type, attributes, null);
		}

		public object ToType(Type type)
		{
			return ToType(type, NAttributes.None, null);
		}

		/// <summary>
		/// The result is cast to T. If ToTypeInternal returns something else, such as the fallback
		/// NValue, the cast throws InvalidCastException, and a null result for a value-type T
		/// throws NullReferenceException when unboxed.
		/// </summary>
		public T ToType<T>(NAttributes attributes, string format)
		{
			return (T)ToType(typeof(T), attributes, format);
		}

		public T ToType<T>(NAttributes attributes)
		{
			return ToType<T>(attributes, null);
		}

		public T ToType<T>()
		{
			return ToType<T>(NAttributes.None, null);
		}

		/// <summary>
		/// Every typed reader follows one pattern: wrap the format, call the native reader on this
		/// handle, and check the status, which throws on failure. The shorter overloads pass None
		/// and a null format.
		/// </summary>
		public System.Byte ToByte(NAttributes attributes, string format)
		{
			System.Byte value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToByte(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Byte ToByte(NAttributes attributes)
		{
			return ToByte(attributes, null);
		}

		public System.Byte ToByte()
		{
			return ToByte(NAttributes.None, null);
		}

		public System.SByte ToSByte(NAttributes attributes, string format)
		{
			System.SByte value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToSByte(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.SByte ToSByte(NAttributes attributes)
		{
			return ToSByte(attributes, null);
		}

		public System.SByte ToSByte()
		{
			return ToSByte(NAttributes.None, null);
		}

		public System.UInt16 ToUInt16(NAttributes attributes, string format)
		{
			System.UInt16 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToUInt16(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.UInt16 ToUInt16(NAttributes attributes)
		{
			return ToUInt16(attributes, null);
		}

		public System.UInt16 ToUInt16()
		{
			return ToUInt16(NAttributes.None, null);
		}

		public System.Int16 ToInt16(NAttributes attributes, string format)
		{
			System.Int16 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToInt16(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Int16 ToInt16(NAttributes attributes)
		{
			return ToInt16(attributes, null);
		}

		public System.Int16 ToInt16()
		{
			return ToInt16(NAttributes.None, null);
		}

		public System.UInt32 ToUInt32(NAttributes attributes, string format)
		{
			System.UInt32 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToUInt32(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.UInt32 ToUInt32(NAttributes attributes)
		{
			return ToUInt32(attributes, null);
		}

		public System.UInt32 ToUInt32()
		{
			return ToUInt32(NAttributes.None, null);
		}

		public System.Int32 ToInt32(NAttributes attributes, string format)
		{
			System.Int32 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToInt32(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Int32 ToInt32(NAttributes attributes)
		{
			return ToInt32(attributes, null);
		}

		public System.Int32 ToInt32()
		{
			return ToInt32(NAttributes.None, null);
		}

		public System.UInt64 ToUInt64(NAttributes attributes, string format)
		{
			System.UInt64 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToUInt64(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.UInt64 ToUInt64(NAttributes attributes)
		{
			return ToUInt64(attributes, null);
		}

		public System.UInt64 ToUInt64()
		{
			return ToUInt64(NAttributes.None, null);
		}

		public System.Int64 ToInt64(NAttributes attributes, string format)
		{
			System.Int64 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToInt64(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Int64 ToInt64(NAttributes attributes)
		{
			return ToInt64(attributes, null);
		}

		public System.Int64 ToInt64()
		{
			return ToInt64(NAttributes.None, null);
		}

		public System.Single ToSingle(NAttributes attributes, string format)
		{
			System.Single value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToSingle(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Single ToSingle(NAttributes attributes)
		{
			return ToSingle(attributes, null);
		}

		public System.Single ToSingle()
		{
			return ToSingle(NAttributes.None, null);
		}

		public System.Double ToDouble(NAttributes attributes, string format)
		{
			System.Double value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToDouble(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Double ToDouble(NAttributes attributes)
		{
			return ToDouble(attributes, null);
		}

		public System.Double ToDouble()
		{
			return ToDouble(NAttributes.None, null);
		}

		public System.Boolean ToBoolean(NAttributes attributes, string format)
		{
			System.Boolean value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToBoolean(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Boolean ToBoolean(NAttributes attributes)
		{
			return ToBoolean(attributes, null);
		}

		public System.Boolean ToBoolean()
		{
			return ToBoolean(NAttributes.None, null);
		}

		public System.UIntPtr ToUIntPtr(NAttributes attributes, string format)
		{
			System.UIntPtr value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToSizeType(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.UIntPtr ToUIntPtr(NAttributes attributes)
		{
			return ToUIntPtr(attributes, null);
		}

		public System.UIntPtr ToUIntPtr()
		{
			return ToUIntPtr(NAttributes.None, null);
		}

		public System.IntPtr ToIntPtr(NAttributes attributes, string format)
		{
			System.IntPtr value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToSSizeType(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.IntPtr ToIntPtr(NAttributes attributes)
		{
			return ToIntPtr(attributes, null);
		}

		public System.IntPtr ToIntPtr()
		{
			return ToIntPtr(NAttributes.None, null);
		}

		/// <summary>
		/// Returns the raw stored pointer. The wrapper path in ToTypeInternal calls this reader to
		/// find the wrapped managed object.
		/// </summary>
		public System.IntPtr ToPointer(NAttributes attributes, string format)
		{
			IntPtr value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToPointer(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.IntPtr ToPointer(NAttributes attributes)
		{
			return ToPointer(attributes, null);
		}

		public System.IntPtr ToPointer()
		{
			return ToPointer(NAttributes.None, null);
		}

		/// <summary>
		/// Reads the stored value as an Int32 result code.
		/// </summary>
		public System.Int32 ToResult(NAttributes attributes, string format)
		{
			System.Int32 value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NValueToResult(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Int32 ToResult(NAttributes attributes)
		{
			return ToResult(attributes, null);
		}

		public System.Int32 ToResult()
		{
			return ToResult(NAttributes.None, null);
		}

		/// <summary>
		/// The wide or ANSI reader is chosen by NTypes.WCharApi. In either case the result arrives
		/// as a managed char.
		/// </summary>
		public System.Char ToChar(NAttributes attributes, string format)
		{
			System.Char value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				int result = NTypes.WCharApi
				? NValueToCharW(SafeHandle, attributes, nsFormat, out value)
				: NValueToCharA(SafeHandle, attributes, nsFormat, out value);
				NResult.Check(result);
			}
			return value;
		}

		public System.Char ToChar(NAttributes attributes)
		{
			return ToChar(attributes, null);
		}

		public System.Char ToChar()
		{
			return ToChar(NAttributes.None, null);
		}

		/// <summary>
		/// The native string handle from the call is copied into a managed string and disposed
		/// right away.
		/// </summary>
		public System.String ToString(NAttributes attributes, string format)
		{
			System.String value;
			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				HNString hValue;
				int result = NValueToString(SafeHandle, attributes, nsFormat, out hValue);
				NResult.Check(result);
				using (hValue)
					value = hValue.ToString();
			}
			return value;
		}

		public System.String ToString(NAttributes attributes)
		{
			return ToString(attributes, null);
		}

		/// <summary>
		/// Extracts the value as a native object of the given type. A null type throws. The Cache
		/// attribute bit becomes a flag passed to FromHandle when wrapping the result.
		/// </summary>
		public NObject ToObject(NType type, NAttributes attributes, string format)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			using (Neurotec.Interop.NStringWrapper nsFormat = new Neurotec.Interop.NStringWrapper(format))
			{
				HNObject hObject;
				int result = NValueToObject(SafeHandle, type.SafeHandle, attributes, nsFormat, out hObject);
				NResult.Check(result);
				try
				{
					return FromHandle<NObject>(hObject, (attributes & NAttributes.Cache) == NAttributes.Cache);
				}
				catch
				{
					hObject.Dispose();
					throw;
				}
			}
		}

		public NObject ToObject(NType type, NAttributes attributes)
		{
			return ToObject(type, attributes, null);
		}

		public NObject ToObject(NType type)
		{ 
			return ToObject(type, NAttributes.None, null);
		}

		#endregion

		/// <summary>
		/// The native type of the stored value, fetched on each access. ToTypeInternal uses it when
		/// no target type is requested or mapped.
		/// </summary>
		public NType ValueType
		{
			get
			{
				return GetObject<NType>(NValueGetValueType, true);
			}
		}

		/// <summary>
		/// Attribute bits stored with the value, read from native code on each access. ToObject
		/// passes them to ToTypeInternal.
		/// </summary>
		public NAttributes Attributes
		{
			get
			{
				NAttributes result;
				int nResult = NValueGetAttributes(SafeHandle, out result);
				NResult.Check(nResult);
				return result;
			}
		}

		/// <summary>
		/// True only when the value's free callback is the pointer free procedure, meaning it was
		/// built by the FromObject fallback around a managed object. The callback handle is
		/// disposed after the comparison.
		/// </summary>
		public bool IsWrapper
		{
			get
			{
				int nResult;
				HNCallback hResult;
				nResult = NValueGetFree(SafeHandle, out hResult);
				NResult.Check(nResult);
				using (hResult)
					return NTypes.IsPointerFreeProc(hResult);
			}
		}

		/// <summary>
		/// Address of the value's native storage as reported by native code.
		/// </summary>
		public IntPtr Ptr
		{
			get
			{
				IntPtr result;
				int nResult = NValueGetPtr(SafeHandle, out result);
				NResult.Check(nResult);
				return result;
			}
		}

		/// <summary>
		/// Byte size of the stored value as a native size type.
		/// </summary>
		public UIntPtr NativeSize
		{
			get
			{
				UIntPtr result;
				int nResult = NValueGetSize(SafeHandle, out result);
				NResult.Check(nResult);
				return result;
			}
		}

		/// <summary>
		/// Native type code of the stored value. GetTypeCode maps it for IConvertible.
		/// </summary>
		public NTypeCode TypeCode
		{
			get
			{
				NTypeCode result;
				int nResult = NValueGetTypeCode(SafeHandle, out result);
				NResult.Check(nResult);
				return result;
			}
		}

		/// <summary>
		/// The conversion to Int32 is checked. A size of 3,000,000,000 fits in UInt32 but throws
		/// OverflowException here, so callers with large values should use LongSize.
		/// </summary>
		public Int32 Size
		{
			get { return checked((Int32)(UInt32)NativeSize); }
		}

		/// <summary>
		/// The 64-bit form, checked so that sizes above Int64.MaxValue throw instead of turning
		/// negative.
		/// </summary>
		public Int64 LongSize
		{
			get { return checked((Int64)(UInt64)NativeSize); }
		}

		/// <summary>
		/// The IConvertible members ignore the format provider and use default attributes with no
		/// format.
		/// </summary>
		TypeCode IConvertible.GetTypeCode()
		{
			return GetTypeCode();
		}

		Boolean IConvertible.ToBoolean(IFormatProvider provider)
		{
			return ToBoolean();
		}

		Byte IConvertible.ToByte(IFormatProvider provider)
		{
			return ToByte();
		}

		Char IConvertible.ToChar(IFormatProvider provider)
		{
			return ToChar();
		}

		/// <summary>
		/// This goes through ToType with NAttributes.None, so the DateTime comes back with Kind
		/// Unspecified even when the value carries Global or Local.
		/// </summary>
		DateTime IConvertible.ToDateTime(IFormatProvider provider)
		{
			return (System.DateTime)ToType(typeof(System.DateTime));
		}

		/// <summary>
		/// Decimal has no dedicated reader. ToType chooses a native mapping for it or, if there is
		/// none, reads the stored type and finishes with Convert.ChangeType.
		/// </summary>
		Decimal IConvertible.ToDecimal(IFormatProvider provider)
		{
			return (System.Decimal)ToType(typeof(System.Decimal));
		}

		Double IConvertible.ToDouble(IFormatProvider provider)
		{
			return ToDouble();
		}

		Int16 IConvertible.ToInt16(IFormatProvider provider)
		{
			return ToInt16();
		}

		Int32 IConvertible.ToInt32(IFormatProvider provider)
		{
			return ToInt32();
		}

		Int64 IConvertible.ToInt64(IFormatProvider provider)
		{
			return ToInt64();
		}

		SByte IConvertible.ToSByte(IFormatProvider provider)
		{
			return ToSByte();
		}

		Single IConvertible.ToSingle(IFormatProvider provider)
		{
			return ToSingle();
		}

		/// <summary>
		/// Calls the parameterless ToString, not the attribute and format overload declared here.
		/// </summary>
		String IConvertible.ToString(IFormatProvider provider)
		{
			return ToString();
		}

		/// <summary>
		/// The requested type is passed on with default attributes. A null conversionType throws
		/// ArgumentNullException in ToType.
		/// </summary>
		Object IConvertible.ToType(Type conversionType, IFormatProvider provider)
		{
			return ToType(conversionType);
		}

		UInt16 IConvertible.ToUInt16(IFormatProvider provider)
		{
			return ToUInt16();
		}

		UInt32 IConvertible.ToUInt32(IFormatProvider provider)
		{
			return ToUInt32();
		}

		UInt64 IConvertible.ToUInt64(IFormatProvider provider)
		{
			return ToUInt64();
		}
	}
}
