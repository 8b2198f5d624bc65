using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of a constant that NType and NObjectPartInfo list.
	/// </summary>
	public sealed class NConstantInfo : NMemberInfo
	{
		[DllImport("NCore")]
		private static extern int NConstantInfoTypeOf(out HNObject hValue);

		static NConstantInfo()
		{
			NTypeMap.Add(NConstantInfoTypeOf, typeof(NConstantInfo), h => new NConstantInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NConstantInfoTypeOf, true); }
		}

		private NConstantInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
