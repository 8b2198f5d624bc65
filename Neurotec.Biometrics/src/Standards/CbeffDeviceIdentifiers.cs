/*
 * Declares one device code, 1, for an unknown vendor and device, plus the native type lookup; the
 * class is internal and not static, so only this assembly sees it.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	internal class CbeffDeviceIdentifiers
	{
		public const UInt16 VendorUnknownDeviceUnknown = 1;

		[DllImport("NBiometrics", EntryPoint = "CbeffDeviceIdentifiersTypeOf")]
		private static extern int CbeffDeviceIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffDeviceIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(CbeffDeviceIdentifiersTypeOf, true);
			}
		}
	}
}
