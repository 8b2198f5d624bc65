using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of a parameter (or the return value) of an NMethodInfo.
	/// </summary>
	public sealed class NParameterInfo : NObject
	{
		[DllImport("NCore")]
		private static extern int NParameterInfoTypeOf(out HNObject hValue);

		static NParameterInfo()
		{
			NTypeMap.Add(NParameterInfoTypeOf, typeof(NParameterInfo), h => new NParameterInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NParameterInfoTypeOf, true); }
		}

		private NParameterInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
