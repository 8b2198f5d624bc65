/*
 * Gives 16-bit patron format codes for three owner prefixes and the NativeType lookup. Numbering
 * restarts at 1 for each owner, so 0x0001 is NistD, IncitsTCM1BiometricsA and
 * IsoIecJtc1SC37BiometricsSimpleBitOriented at once. The owner must be known to interpret a value.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public static class CbeffPatronFormatIdentifiers
	{
		public const UInt16 NistD = 0x0001;
		public const UInt16 NistE = 0x0002;
		public const UInt16 IncitsTCM1BiometricsA = 0x0001;
		public const UInt16 IncitsTCM1BiometricsB = 0x0002;
		public const UInt16 IncitsTCM1BiometricsC = 0x0003;
		public const UInt16 IncitsTCM1BiometricsD = 0x0004;
		/// <summary>
		/// The ISO/IEC list runs from 0x0001 to 0x0008, then 0x000A and 0x000B, with no constant
		/// for 0x0009.
		/// </summary>
		public const UInt16 IsoIecJtc1SC37BiometricsSimpleBitOriented = 0x0001;
		public const UInt16 IsoIecJtc1SC37BiometricsSimpleByteOriented = 0x0002;
		public const UInt16 IsoIecJtc1SC37BiometricsPresenceByteOriented = 0x0003;
		public const UInt16 IsoIecJtc1SC37BiometricsBitOriented = 0x0004;
		public const UInt16 IsoIecJtc1SC37BiometricsTlvEncoded = 0x0005;
		public const UInt16 IsoIecJtc1SC37BiometricsComplex = 0x0006;
		public const UInt16 IsoIecJtc1SC37BiometricsXml = 0x0007;
		public const UInt16 IsoIecJtc1SC37BiometricsBioApi = 0x0008;
		public const UInt16 IsoIecJtc1SC37BiometricsComplexWithAddElem = 0x000A;
		public const UInt16 IsoIecJtc1SC37BiometricsXmlWithAddElem = 0x000B;

		[DllImport("NBiometrics", EntryPoint = "CbeffPatronFormatIdentifiersTypeOf")]
		private static extern int CbeffPatronFormatIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffPatronFormatIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Each read goes through NObject.GetObject again.
				return NObject.GetObject<NType>(CbeffPatronFormatIdentifiersTypeOf, true);
			}
		}
	}
}
