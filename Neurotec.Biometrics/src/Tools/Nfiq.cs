/*
 * Computes a fingerprint quality value for a grayscale image through one native call. The static
 * constructor registers the native type, and `NativeType` resolves it. `Compute` rejects a null
 * image, checks the native result code, and returns the quality the native side writes out.
 */
using System;
using System.Runtime.InteropServices;

using Neurotec.Images;
using Neurotec;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Tools
{
	#region Nfiq

	[Obsolete("Use NBiometricEngine instead.")]
	public static class Nfiq
	{
		// ==========================================================

		static Nfiq()
		{
			NTypeMap.Add(NfiqTypeOf, typeof(Nfiq), typeof(NBiometricTypes), typeof(NImage));
		}

		// ==========================================================

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NfiqTypeOf, true); }
		}

		#region Methods

		public static NfiqQuality Compute(NGrayscaleImage image)
		{
			if (image == null) throw new ArgumentNullException("image");
			NfiqQuality value;
			// The result code is checked before the out value is used, so a failed call does not
			// return an unset quality.
			NResult.Check(NfiqCompute(image.SafeHandle, out value));
			return value;
		}

		#endregion

		#region Native methods

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int NfiqTypeOf(out HNObject hValue);

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int NfiqCompute(HNObject hImage, out NfiqQuality quality);
		#endregion
	}

	#endregion
}
