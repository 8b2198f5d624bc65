/*
 * Holds named 16-bit codes for biometric data block formats, grouped by an owner prefix at the
 * start of each name, plus a NativeType property that fetches the matching type object from the
 * native NBiometrics library. The constants are plain compile-time values with no behaviour. The
 * only runtime path is the NativeType getter, which hands the imported
 * CbeffBdbFormatIdentifiersTypeOf function to NObject.GetObject. Values repeat across owner
 * prefixes (1 appears under four different owners), so a number alone cannot be mapped back to a
 * single name here.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Being const, each value is copied into any caller when it is built, so changing a number
	/// here has no effect on other assemblies until they are rebuilt.
	/// </summary>
	public static class CbeffBdbFormatIdentifiers
	{
		/// <summary>
		/// This group puts a kind in the high byte and a variant in the low byte. For example, 513
		/// is 0x0201, 514 is 0x0202, 769 is 0x0301, up to 2305 as 0x0901, so the N, X and U entries
		/// of one kind differ only in the low byte.
		/// </summary>
		public const UInt16 IncitsTCM1BiometricsFingerMinutiaeN = 513;
		public const UInt16 IncitsTCM1BiometricsFingerMinutiaeX = 514;
		public const UInt16 IncitsTCM1BiometricsFingerMinutiaeU = 515;
		public const UInt16 IncitsTCM1BiometricsFingerPatternN = 769;
		public const UInt16 IncitsTCM1BiometricsFingerImage = 1025;
		public const UInt16 IncitsTCM1BiometricsFaceImage = 1281;
		public const UInt16 IncitsTCM1BiometricsIrisRectilinear = 1537;
		public const UInt16 IncitsTCM1BiometricsIrisPolar = 1538;
		public const UInt16 IncitsTCM1BiometricsSignatureSignRawDataN = 1793;
		public const UInt16 IncitsTCM1BiometricsSignatureSignRawDataX = 1794;
		public const UInt16 IncitsTCM1BiometricsSignatureSignCommonFeatureDataN = 1795;
		public const UInt16 IncitsTCM1BiometricsSignatureSignCommonFeatureDataX = 1796;
		public const UInt16 IncitsTCM1BiometricsSignatureSignRawAndCommonFeatureDataN = 1797;
		public const UInt16 IncitsTCM1BiometricsSignatureSignRawAndCommonFeatureDataX = 1798;
		public const UInt16 IncitsTCM1BiometricsHandGeometryN = 2049;
		public const UInt16 IncitsTCM1BiometricsHandGeometryX = 2050;
		public const UInt16 IncitsTCM1BiometricsBiometricFusionData = 2305;
		/// <summary>
		/// From here the codes have the top bit set and run one apart from 0x8001 (32769) to 0x8019
		/// (32793). The image entries share their numbers with
		/// CbeffCompressionAlgorithmIdentifiers; for example, WSQ is 32769 in both.
		/// </summary>
		public const UInt16 IncitsTCM1BiometricsWsqImage = 32769;
		public const UInt16 IncitsTCM1BiometricsBmpImage = 32770;
		public const UInt16 IncitsTCM1BiometricsJpegImage = 32771;
		public const UInt16 IncitsTCM1BiometricsJpeg2000Image = 32772;
		public const UInt16 IncitsTCM1BiometricsTiffImage = 32773;
		public const UInt16 IncitsTCM1BiometricsGif89aImage = 32774;
		public const UInt16 IncitsTCM1BiometricsPngImage = 32775;
		public const UInt16 IncitsTCM1BiometricsWavAudio = 32776;
		public const UInt16 IncitsTCM1BiometricsMpegMedia = 32777;
		public const UInt16 IncitsTCM1BiometricsMpeg1Part3Media = 32778;
		public const UInt16 IncitsTCM1BiometricsAviMedia = 32779;
		public const UInt16 IncitsTCM1BiometricsVrml3DObjectData = 32780;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2000Type4Record = 32781;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2000Type10Record = 32782;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2000Type13Record = 32783;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2000Type14Record = 32784;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2000Type15Record = 32785;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2000Type16Record = 32786;
		public const UInt16 IncitsTCM1BiometricsNistItl1_200XRecordCollectionForTenPrintCapture = 32787;
		public const UInt16 IncitsTCM1BiometricsGenericFbiEftsRecord = 32788;
		public const UInt16 IncitsTCM1BiometricsNiem = 32789;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2007Type10Record = 32790;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2007Type14Record = 32791;
		public const UInt16 IncitsTCM1BiometricsNistItl1_2007Type17Record = 32792;
		public const UInt16 IncitsTCM1BiometricsEbts = 32793;
		/// <summary>
		/// Records sit at odd high bytes (0x01, 0x03, 0x05, 0x07) and templates at even ones (0x02
		/// to 0x08). The low byte is one less than the record's numeric suffix, so NFRecord3 is
		/// 0x0102 and NLRecord8 is 0x0307, while the bare NTemplate is 0x0000.
		/// </summary>
		public const UInt16 NeurotechnologijaNFRecord1 = 0x0100;
		public const UInt16 NeurotechnologijaNFRecord2 = 0x0101;
		public const UInt16 NeurotechnologijaNFRecord3 = 0x0102;
		public const UInt16 NeurotechnologijaNLRecord1 = 0x0300;
		public const UInt16 NeurotechnologijaNLRecord2 = 0x0301;
		public const UInt16 NeurotechnologijaNLRecord3 = 0x0302;
		public const UInt16 NeurotechnologijaNLRecord8 = 0x0307;
		public const UInt16 NeurotechnologijaNERecord1 = 0x0500;
		public const UInt16 NeurotechnologijaNSRecord1 = 0x0700;
		public const UInt16 NeurotechnologijaNFTemplate = 0x0200;
		public const UInt16 NeurotechnologijaNLTemplate = 0x0400;
		public const UInt16 NeurotechnologijaNETemplate = 0x0600;
		public const UInt16 NeurotechnologijaNSTemplate = 0x0800;
		public const UInt16 NeurotechnologijaNTemplate = 0x0000;
		/// <summary>
		/// The next owners reuse small values, so 1 and 2 each mean different formats depending on
		/// the owner; 2, for instance, appears in three owner groups.
		/// </summary>
		public const UInt16 Id3SemiconductorsCompactCardExtension = 1;
		public const UInt16 FederalOfficeForInformationSecurityTRBiometricsXmlFace10 = 1;
		public const UInt16 FederalOfficeForInformationSecurityTRBiometricsXmlFinger10 = 2;
		public const UInt16 BioLogicaSistemasIso19794_2BioUniStation = 0x0002;
		public const UInt16 BioLogicaSistemasIso19794_4BioUniStation = 0x0004;
		public const UInt16 BioLogicaSistemasIso19794_5BioUniStation = 0x0005;
		/// <summary>
		/// The ISO/IEC group mostly climbs by one from 0x0001, but 0x0010 and 0x0015 to 0x0017 have
		/// no constant. The G3 entries below are written in decimal and not in numeric order (40,
		/// 41, 48, 49, then 42 to 45), so 0x0028 is G3BinaryFingerImage.
		/// </summary>
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeRecordN = 0x0001;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeRecordX = 0x0002;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardNormalV = 0x0003;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardNormalN = 0x0004;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardCompactV = 0x0005;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardCompactN = 0x0006;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerImage = 0x0007;
		public const UInt16 IsoIecJtc1SC37BiometricsFaceImage = 0x0008;
		public const UInt16 IsoIecJtc1SC37BiometricsIrisImageRectilinear = 0x0009;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerPatternSpectralQuantizedCOSinusoidalTriplet = 0x000a;
		public const UInt16 IsoIecJtc1SC37BiometricsIrisImagePolar = 0x000b;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerPatternSpectralDiscreteFourierTransform = 0x000c;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerPatternSpectralGaborFilter = 0x000d;
		public const UInt16 IsoIecJtc1SC37BiometricsSignatureSignTimeSeriesFull = 0x000e;
		public const UInt16 IsoIecJtc1SC37BiometricsSignatureSignTimeSeriesCompact = 0x000f;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerPatternSkeletalDataRecord = 0x0011;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerPatternSkeletalDataCardNormal = 0x0012;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerPatternSkeletalDataCardCompact = 0x0013;
		public const UInt16 IsoIecJtc1SC37BiometricsVascularImageData = 0x0014;
		public const UInt16 IsoIecJtc1SC37BiometricsHandGeometrySilhouette = 0x0018;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardCompactVH = 0x0019;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardCompactRH = 0x001a;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardNormalVNH = 0x001b;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeCardNormalRNH = 0x001c;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaeRecordFormat = 0x001d;
		public const UInt16 IsoIecJtc1SC37BiometricsSignatureSignTimeSeriesCompression = 0x001e;
		public const UInt16 IsoIecJtc1SC37BiometricsVoiceData = 0x001f;
		public const UInt16 IsoIecJtc1SC37BiometricsDnaData = 0x0020;
		public const UInt16 IsoIecJtc1SC37BiometricsPalmCreaseImageData = 0x0021;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerMinutiaXml = 0x0022;
		public const UInt16 IsoIecJtc1SC37BiometricsFingerImageXml = 0x0023;
		public const UInt16 IsoIecJtc1SC37BiometricsFaceImageXml = 0x0024;
		public const UInt16 IsoIecJtc1SC37BiometricsIrisImageXml = 0x0025;
		public const UInt16 IsoIecJtc1SC37BiometricsSignatureSignTimeSeriesXml = 0x0026;
		public const UInt16 IsoIecJtc1SC37BiometricsVascularImageXml = 0x0027;
		public const UInt16 IsoIecJtc1SC37BiometricsG3BinaryFingerImage = 40;
		public const UInt16 IsoIecJtc1SC37BiometricsG3XmlFingerImage = 41;
		public const UInt16 IsoIecJtc1SC37BiometricsG3BinaryFingerMinutiae = 48;
		public const UInt16 IsoIecJtc1SC37BiometricsG3XmlFingerMinutiae = 49;
		public const UInt16 IsoIecJtc1SC37BiometricsG3BinaryFaceImage = 42;
		public const UInt16 IsoIecJtc1SC37BiometricsG3XmlFaceImage = 43;
		public const UInt16 IsoIecJtc1SC37BiometricsG3BinaryIrisImage = 44;
		public const UInt16 IsoIecJtc1SC37BiometricsG3XmlIrisImage = 45;
		/// <summary>
		/// This owner's single code is also 1, the same number as the first ISO/IEC SC37 minutiae
		/// code above.
		/// </summary>
		public const UInt16 IsoIecJtc1SC27ITSecurityTechniquesBiometricReferenceTemplateCertificate = 1;

		/// <summary>
		/// The entry point string must match the export of NBiometrics exactly. A missing library
		/// or export shows up as DllNotFoundException or EntryPointNotFoundException on the first
		/// call, not when the class loads.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "CbeffBdbFormatIdentifiersTypeOf")]
		private static extern int CbeffBdbFormatIdentifiersTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffBdbFormatIdentifiers"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Nothing is cached in this class: each read hands the extern stub to
				// NObject.GetObject afresh, and the int result and out handle go to that helper,
				// not to this getter.
				return NObject.GetObject<NType>(CbeffBdbFormatIdentifiersTypeOf, true);
			}
		}
	}
}
