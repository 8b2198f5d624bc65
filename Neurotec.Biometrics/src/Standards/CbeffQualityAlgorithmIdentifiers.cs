/*
 * Names 16-bit codes for quality algorithms and exposes the matching native type via NativeType,
 * backed by the imported CbeffQualityAlgorithmIdentifiersTypeOf function. Many values overlap: 1
 * is VendorUnknownProductUnknown, QualityMetric1 and Nfiq2 at once, so a code must be read
 * together with its owner. The last group uses its own range from 0x0100 upward, clear of the 1 to
 * 32 metric slots.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	public static class CbeffQualityAlgorithmIdentifiers
	{
		/// <summary>
		/// InTechQM is 26, the same number as QualityMetric26 (0x001a) below, while NistNfiq at
		/// 14205 lies far outside every other range here.
		/// </summary>
		public const UInt16 InTechQM = 26;
		public const UInt16 NistNfiq = 14205;
		public const UInt16 VendorUnknownProductUnknown = 1;
		/// <summary>
		/// The 32 metric slots map name suffix to value directly, so QualityMetric10 is 0x000a and
		/// QualityMetric32 is 0x0020.
		/// </summary>
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric1 = 0x0001;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric2 = 0x0002;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric3 = 0x0003;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric4 = 0x0004;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric5 = 0x0005;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric6 = 0x0006;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric7 = 0x0007;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric8 = 0x0008;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric9 = 0x0009;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric10 = 0x000a;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric11 = 0x000b;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric12 = 0x000c;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric13 = 0x000d;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric14 = 0x000e;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric15 = 0x000f;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric16 = 0x0010;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric17 = 0x0011;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric18 = 0x0012;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric19 = 0x0013;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric20 = 0x0014;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric21 = 0x0015;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric22 = 0x0016;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric23 = 0x0017;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric24 = 0x0018;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric25 = 0x0019;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric26 = 0x001a;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric27 = 0x001b;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric28 = 0x001c;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric29 = 0x001d;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric30 = 0x001e;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric31 = 0x001f;
		public const UInt16 IsoIecJtc1SC37BiometricsQualityMetric32 = 0x0020;
		/// <summary>
		/// These three reuse slot numbers: Nfiq2 equals QualityMetric1, Nfiq21 equals
		/// QualityMetric23 (0x0017) and Nfiq22 equals QualityMetric24 (0x0018). A C# switch
		/// therefore cannot have separate cases for both names of a pair.
		/// </summary>
		public const UInt16 IsoIecJtc1SC37BiometricsNfiq2 = 0x0001;
		public const UInt16 IsoIecJtc1SC37BiometricsNfiq21 = 0x0017;
		public const UInt16 IsoIecJtc1SC37BiometricsNfiq22 = 0x0018;
		/// <summary>
		/// The high byte groups by name (0x01 finger, 0x02 finger light, 0x03 face, 0x04 face
		/// light, 0x05 iris, 0x06 iris light). The low byte is one less than the suffix, so
		/// FingerRecordQuality5 is 0x0104.
		/// </summary>
		public const UInt16 NeurotechnologyFingerRecordQuality1 = 0x0100;
		public const UInt16 NeurotechnologyFingerRecordQuality2 = 0x0101;
		public const UInt16 NeurotechnologyFingerRecordQuality3 = 0x0102;
		public const UInt16 NeurotechnologyFingerRecordQuality4 = 0x0103;
		public const UInt16 NeurotechnologyFingerRecordQuality5 = 0x0104;
		public const UInt16 NeurotechnologyFingerLightRecordQuality1 = 0x0200;
		public const UInt16 NeurotechnologyFaceRecordQuality1 = 0x0300;
		public const UInt16 NeurotechnologyFaceLightRecordQuality1 = 0x0400;
		public const UInt16 NeurotechnologyIrisRecordQuality1 = 0x0500;
		public const UInt16 NeurotechnologyIrisLightRecordQuality1 = 0x0600;

		[DllImport("NBiometrics", EntryPoint = "CbeffQualityAlgorithmIdentifiersTypeOf")]
		private static extern int CbeffQualityAlgorithmIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffQualityAlgorithmIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Not cached; each access repeats the lookup through NObject.GetObject.
				return NObject.GetObject<NType>(CbeffQualityAlgorithmIdentifiersTypeOf, true);
			}
		}
	}
}
