using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.ComponentModel
{
	/// <summary>
	/// Native description of a parameter of a method descriptor or of a plugin's connect call.
	/// </summary>
	public class NParameterDescriptor : NDescriptor
	{
		[DllImport("NCore")]
		private static extern int NParameterDescriptorTypeOf(out HNObject hValue);

		static NParameterDescriptor()
		{
			NTypeMap.Add(NParameterDescriptorTypeOf, typeof(NParameterDescriptor), h => new NParameterDescriptor(h),
				typeof(NCustomParameterDescriptor));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NParameterDescriptorTypeOf, true); }
		}

		protected NParameterDescriptor(HNObject handle)
			: base(handle)
		{
		}
	}
}
