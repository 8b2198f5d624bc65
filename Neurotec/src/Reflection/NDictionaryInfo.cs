using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Reflection
{
	/// <summary>
	/// Native description of a dictionary part (NDictionary) of a type.
	/// </summary>
	public sealed class NDictionaryInfo : NObjectPartInfo
	{
		[DllImport("NCore")]
		private static extern int NDictionaryInfoTypeOf(out HNObject hValue);

		static NDictionaryInfo()
		{
			NTypeMap.Add(NDictionaryInfoTypeOf, typeof(NDictionaryInfo), h => new NDictionaryInfo(h));
		}

		public static new NType NativeType
		{
			get { return NObject.GetObject<NType>(NDictionaryInfoTypeOf, true); }
		}

		private NDictionaryInfo(HNObject handle)
			: base(handle)
		{
		}
	}
}
