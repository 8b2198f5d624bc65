using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds the source type of an image, with a vendor value. The native side holds it as ANImageSourceType_.
	/// </summary>
	[Serializable]
	public struct ANImageSourceType
	{
		private BdifImageSourceType _value;
		private string _vendorValue;

		[DllImport("NBiometrics")]
		private static extern int ANImageSourceTypeTypeOf(out HNObject hValue);

		static ANImageSourceType()
		{
			NTypeMap.AddDisposable(ANImageSourceTypeTypeOf, typeof(ANImageSourceType), typeof(ANImageSourceType_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANImageSourceTypeTypeOf, true); } }

		public ANImageSourceType(BdifImageSourceType value, string vendorValue)
		{
			_value = value;
			_vendorValue = vendorValue;
		}

		public BdifImageSourceType Value { get { return _value; } set { _value = value; } }
		public string VendorValue { get { return _vendorValue; } set { _vendorValue = value; } }
	}
}
