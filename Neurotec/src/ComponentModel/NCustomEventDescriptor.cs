/*
 * Wraps a native custom event descriptor as a managed event descriptor and exposes the extra data
 * value attached to it. The static constructor registers the native type with NTypeMap together
 * with a factory that wraps a handle in this class. Data reads the native value through a P/Invoke
 * call and converts it to a managed object.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Plugins;
using Neurotec.Plugins.ComponentModel;

namespace Neurotec.ComponentModel
{
	public class NCustomEventDescriptor : NEventDescriptor
	{
		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomEventDescriptorTypeOf(out HNObject hValue);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomEventDescriptorGetData(HNObject hEventDescriptor, out HNObject hValue);

		static NCustomEventDescriptor()
		{
			NTypeMap.Add(NCustomEventDescriptorTypeOf, typeof(NCustomEventDescriptor), h => new NCustomEventDescriptor(h), typeof(NPluginEventDescriptor));
		}

		[SuppressMessage("Microsoft.Usage", "CA2214")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Neurotec.NObject.GetObject<Neurotec.NType>(Neurotec.NObject+GetObjectPlain,System.Boolean)", Justification = "Type is needed to register it")]
		public static NType NativeType
		{
			[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
			get
			{
				return GetObject<NType>(NCustomEventDescriptorTypeOf, true);
			}
		}

		protected NCustomEventDescriptor(HNObject handle)
			: base(handle)
		{
		}

		public object Data
		{
			get
			{
				// The NValue wrapper is disposed once its content has been converted, so each read
				// gets its own value handle and releases it before returning.
				using (NValue hValue = GetObject<NValue>(NCustomEventDescriptorGetData))
				{
					return NValue.ToObject(hValue);
				}
			}
		}
	}
}
