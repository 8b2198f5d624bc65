using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Attributes of a finger or palm found on an image.
	/// </summary>
	public sealed class NFAttributes : NBiometricAttributes
	{
		[DllImport("NBiometrics")]
		private static extern int NFAttributesTypeOf(out HNObject hValue);

		static NFAttributes()
		{
			NTypeMap.Add(NFAttributesTypeOf, typeof(NFAttributes), h => new NFAttributes(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NFAttributesTypeOf, true); } }

		private NFAttributes(HNObject handle)
			: base(handle)
		{
		}
	}
}
