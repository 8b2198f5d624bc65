using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a pattern class of a friction ridge record, with a vendor value. The native side holds it as ANFPatternClass_.
	/// </summary>
	[Serializable]
	public struct ANFPatternClass
	{
		private BdifFPatternClass _value;
		private string _vendorValue;

		[DllImport("NBiometrics")]
		private static extern int ANFPatternClassTypeOf(out HNObject hValue);

		static ANFPatternClass()
		{
			NTypeMap.AddDisposable(ANFPatternClassTypeOf, typeof(ANFPatternClass), typeof(ANFPatternClass_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANFPatternClassTypeOf, true); } }

		public ANFPatternClass(BdifFPatternClass value, string vendorValue)
		{
			_value = value;
			_vendorValue = vendorValue;
		}

		public BdifFPatternClass Value { get { return _value; } set { _value = value; } }
		public string VendorValue { get { return _vendorValue; } set { _vendorValue = value; } }
	}
}
