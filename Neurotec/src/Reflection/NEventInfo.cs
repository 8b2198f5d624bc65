using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of an event that NType and NObjectPartInfo list.
	/// </summary>
	public sealed class NEventInfo : NMemberInfo
	{
		[DllImport("NCore")]
		private static extern int NEventInfoTypeOf(out HNObject hValue);

		static NEventInfo()
		{
			NTypeMap.Add(NEventInfoTypeOf, typeof(NEventInfo), h => new NEventInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NEventInfoTypeOf, true); }
		}

		private NEventInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
