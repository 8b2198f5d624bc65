/*
 * Lists four compression codes (WSQ, JPEG, JPEG 2000, PNG) and exposes the native type through
 * NativeType. The codes reuse the numbers of the matching image format identifiers: 32769, 32771,
 * 32772 and 32775.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public static class CbeffCompressionAlgorithmIdentifiers
	{
		public const UInt16 IncitsTCM1BiometricsWsq = 32769;
		public const UInt16 IncitsTCM1BiometricsJpeg = 32771;
		public const UInt16 IncitsTCM1BiometricsJpeg2000 = 32772;
		public const UInt16 IncitsTCM1BiometricsPng = 32775;

		[DllImport("NBiometrics", EntryPoint = "CbeffCompressionAlgorithmIdentifiersTypeOf")]
		private static extern int CbeffCompressionAlgorithmIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffCompressionAlgorithmIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Each read asks NObject.GetObject again; nothing is stored.
				return NObject.GetObject<NType>(CbeffCompressionAlgorithmIdentifiersTypeOf, true);
			}
		}
	}
}
