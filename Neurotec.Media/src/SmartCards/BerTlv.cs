using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// A BER-TLV data object (tag, length, value) behind a native handle, as records export
	/// themselves for smart cards.
	/// </summary>
	public sealed class BerTlv : NObject
	{
		[DllImport("NMedia")]
		private static extern int BerTlvTypeOf(out HNObject hValue);

		static BerTlv()
		{
			NTypeMap.Add(BerTlvTypeOf, typeof(BerTlv), handle => { return new BerTlv(handle); });
		}

		private BerTlv(HNObject handle)
			: base(handle)
		{
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BerTlvTypeOf, true); }
		}
	}
}
