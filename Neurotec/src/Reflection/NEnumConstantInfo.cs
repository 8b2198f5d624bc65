using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of a constant of an enumeration type that NType lists.
	/// </summary>
	public sealed class NEnumConstantInfo : NMemberInfo
	{
		[DllImport("NCore")]
		private static extern int NEnumConstantInfoTypeOf(out HNObject hValue);

		static NEnumConstantInfo()
		{
			NTypeMap.Add(NEnumConstantInfoTypeOf, typeof(NEnumConstantInfo), h => new NEnumConstantInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NEnumConstantInfoTypeOf, true); }
		}

		private NEnumConstantInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
