/*
 * Creates and wraps native custom parameter descriptors, which carry a name, a type, attributes, a
 * format, default, minimum and maximum values, a list of named standard values and an extra data
 * value. The public constructor routes all arguments through Create, which turns them into native
 * handles and calls the native create function; the resulting handle becomes the wrapped object.
 * Registration in the static constructor lets NTypeMap wrap existing native handles of this type
 * through the private handle constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.ComponentModel
{
	public sealed class NCustomParameterDescriptor : NParameterDescriptor
	{
		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomParameterDescriptorTypeOf(out HNObject hValue);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomParameterDescriptorCreate(
			HNString hName,
			HNObject hParameterType,
			NAttributes attributes,
			HNString hFormat,
			HNObject hDefaultValue,
			HNObject hMinValue,
			HNObject hMaxValue,
			IntPtr arStdValues,
			int stdValueCount,
			HNObject hData,
			out HNObject hParameterDescriptor);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomParameterDescriptorGetData(HNObject hParameterDescriptor, out HNObject hValue);

		static NCustomParameterDescriptor()
		{
			NTypeMap.Add(NCustomParameterDescriptorTypeOf, typeof(NCustomParameterDescriptor), h => new NCustomParameterDescriptor(h));
		}

		/// <summary>
		/// Only parameterType is checked for null here, and every other argument is passed to its
		/// wrapper as given. All temporary wrappers are disposed when the using chain exits, after
		/// the native call has returned or NResult.Check has thrown.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		private static HNObject Create(string name, NType parameterType, NAttributes attributes, string format, object defaultValue, object minValue, object maxValue,
			KeyValuePair<string, object>[] stdValues, object data)
		{
			if (parameterType == null) throw new ArgumentNullException("parameterType");
			// Managed defaults, limits and data become NValue objects. The standard values become
			// an unmanaged array of name/value pair structs that NNameValuePair_.Create fills and
			// NNameValuePair_.Dispose releases.
			using (NStringWrapper hName = new NStringWrapper(name))
			using (NStringWrapper hFormat = new NStringWrapper(format))
			using (NValue hDefaultValue = NValue.FromObject(defaultValue))
			using (NValue hMinValue = NValue.FromObject(minValue))
			using (NValue hMaxValue = NValue.FromObject(maxValue))
			using (DisposableValueTypeArray<KeyValuePair<string, object>, NNameValuePair_> hStdValues = new DisposableValueTypeArray<KeyValuePair<string, object>, NNameValuePair_>(
				NNameValuePair_.ToStruct, NNameValuePair_.Create, NNameValuePair_.Dispose, stdValues))
			using (NValue hData = NValue.FromObject(data))
			{
				HNObject handle;
				// The handle is returned only if NResult.Check accepts the result code of the
				// native create call.
				NResult.Check(NCustomParameterDescriptorCreate(hName, parameterType.SafeHandle, attributes, hFormat, NObject.ToHandle(hDefaultValue), NObject.ToHandle(hMinValue),
					NObject.ToHandle(hMaxValue), hStdValues.Ptr, hStdValues.Length, NObject.ToHandle(hData), out handle));
				return handle;
			}
		}

		[SuppressMessage("Microsoft.Usage", "CA2214")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Neurotec.NObject.GetObject<Neurotec.NType>(Neurotec.NObject+GetObjectPlain,System.Boolean)", Justification = "Type is needed to register it")]
		public static NType NativeType
		{
			[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
			get
			{
				return GetObject<NType>(NCustomParameterDescriptorTypeOf, true);
			}
		}

		private NCustomParameterDescriptor(HNObject handle)
			: base(handle)
		{
		}

		public NCustomParameterDescriptor(string name, NType parameterType, NAttributes attributes, string format, object defaultValue, object minValue, object maxValue,
			KeyValuePair<string, object>[] stdValues, object data)
			: this(Create(name, parameterType, attributes, format, defaultValue, minValue, maxValue, stdValues, data))
		{
		}

		/// <summary>
		/// Declared new, so it hides the base descriptor's Data member and reads this descriptor's
		/// own native data value instead.
		/// </summary>
		public new object Data
		{
			get
			{
				using (NValue hValue = GetObject<NValue>(NCustomParameterDescriptorGetData))
				{
					return NValue.ToObject(hValue);
				}
			}
		}
	}
}
