using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// This class is internal. Its single value pairs with the VendorUnknown organization, as in
	/// CbeffDeviceIdentifiers.
	/// </summary>
	internal class CbeffProductIdentifiers
	{
		public const UInt16 VendorUnknownProductUnknown = 1;

		[DllImport("NBiometrics", EntryPoint = "CbeffProductIdentifiersTypeOf")]
		private static extern int CbeffProductIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffProductIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(CbeffProductIdentifiersTypeOf, true);
			}
		}
	}
}
