using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of a property (or field) that NType and NObjectPartInfo list.
	/// </summary>
	public sealed class NPropertyInfo : NMemberInfo
	{
		[DllImport("NCore")]
		private static extern int NPropertyInfoTypeOf(out HNObject hValue);

		static NPropertyInfo()
		{
			NTypeMap.Add(NPropertyInfoTypeOf, typeof(NPropertyInfo), h => new NPropertyInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NPropertyInfoTypeOf, true); }
		}

		private NPropertyInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
