/*
 * Wraps a native custom method descriptor as a managed method descriptor and exposes the extra
 * data value attached to it. The static constructor registers the native type with NTypeMap
 * together with a factory that wraps a handle in this class. Data reads the native value through a
 * P/Invoke call and converts it to a managed object.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Plugins;
using Neurotec.Plugins.ComponentModel;

namespace Neurotec.ComponentModel
{
	public class NCustomMethodDescriptor : NMethodDescriptor
	{
		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomMethodDescriptorTypeOf(out HNObject hValue);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NCustomMethodDescriptorGetData(HNObject hPropertyDescriptor, out HNObject hValue);

		static NCustomMethodDescriptor()
		{
			NTypeMap.Add(NCustomMethodDescriptorTypeOf, typeof(NCustomMethodDescriptor), h => new NCustomMethodDescriptor(h), typeof(NPluginMethodDescriptor));
		}

		[SuppressMessage("Microsoft.Usage", "CA2214")]
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Neurotec.NObject.GetObject<Neurotec.NType>(Neurotec.NObject+GetObjectPlain,System.Boolean)", Justification = "Type is needed to register it")]
		public static NType NativeType
		{
			[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
			get
			{
				return GetObject<NType>(NCustomMethodDescriptorTypeOf, true);
			}
		}

		protected NCustomMethodDescriptor(HNObject handle)
			: base(handle)
		{
		}

		public object Data
		{
			get
			{
				// The NValue wrapper is disposed once its content has been converted, so each read
				// gets its own value handle and releases it before returning.
				using (NValue hValue = GetObject<NValue>(NCustomMethodDescriptorGetData))
				{
					return NValue.ToObject(hValue);
				}
			}
		}
	}
}
