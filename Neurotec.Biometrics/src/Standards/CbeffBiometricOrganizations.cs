/*
 * Maps organization names to 16-bit owner codes and exposes the native type for this set through
 * NativeType. It follows the same pattern as the format identifier class: compile-time constants
 * plus one getter that passes the imported CbeffBiometricOrganizationsTypeOf function to
 * NObject.GetObject. Unlike the format codes, every value here is distinct, so a number maps back
 * to at most one name. Several names match owner prefixes used in CbeffBdbFormatIdentifiers, such
 * as IncitsTCM1Biometrics (0x001b) and IsoIecJtc1SC37Biometrics (0x0101).
 */
using System;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// As const fields, these numbers are copied into callers when they are built, so renumbering
	/// one leaves previously built assemblies using the old value.
	/// </summary>
	public static class CbeffBiometricOrganizations
	{
		/// <summary>
		/// Codes rise by one from 0x0001 to 0x007a, except that 0x001e and 0x0051 have no entry. A
		/// new name must take an unused number, or two names would share a code.
		/// </summary>
		public const UInt16 Saflink = 0x0001;
		public const UInt16 Bioscrypt = 0x0002;
		public const UInt16 Identix = 0x0003;
		public const UInt16 InfineonTechnologies = 0x0004;
		public const UInt16 IridianTechnologies = 0x0005;
		public const UInt16 Veridicom = 0x0006;
		public const UInt16 CyberSign = 0x0007;
		public const UInt16 ECryp = 0x0008;
		public const UInt16 FingerprintCards = 0x0009;
		public const UInt16 SecuGen = 0x000a;
		public const UInt16 PreciseBiometrics = 0x000b;
		/// <summary>
		/// This entry repeats an earlier name with a 2 suffix but has its own code, 0x000c, apart
		/// from 0x0003. Code matching either one by value must test both numbers.
		/// </summary>
		public const UInt16 Identix2 = 0x000c;
		public const UInt16 DermalogIdentificationSystems = 0x000d;
		public const UInt16 LogicoSmartcardSolutions = 0x000e;
		public const UInt16 Nist = 0x000f;
		public const UInt16 A4Vision = 0x0010;
		public const UInt16 NecSolutionsAmerica = 0x0011;
		public const UInt16 Upek = 0x0012;
		public const UInt16 UltraScan = 0x0013;
		public const UInt16 AuroraWirelessTechnologies = 0x0014;
		public const UInt16 ThalesIdenitfication = 0x0015;
		public const UInt16 InternationalBiometricGroup = 0x0016;
		public const UInt16 CogentSystems = 0x0017;
		public const UInt16 CrossMatchTechnologies = 0x0018;
		public const UInt16 RecognitionSystems = 0x0019;
		public const UInt16 GermanInstituteForStandardization = 0x001a;
		public const UInt16 IncitsTCM1Biometrics = 0x001b;
		public const UInt16 Nitgen = 0x001c;
		public const UInt16 SagemMorpho = 0x001d;
		public const UInt16 BioLinkTechnologiesInternational = 0x001f;
		public const UInt16 ActivCard = 0x0020;
		public const UInt16 HumanScan = 0x0021;
		public const UInt16 AcSysBiometrics = 0x0022;
		public const UInt16 SilexTechnology = 0x0023;
		public const UInt16 BioWise = 0x0024;
		public const UInt16 Lumidigm = 0x0025;
		public const UInt16 GuardwareSystems = 0x0026;
		public const UInt16 InvestorsHelpers = 0x0027;
		public const UInt16 Validity = 0x0028;
		public const UInt16 Viisage = 0x0029;
		public const UInt16 LGElectronicsUsa = 0x002a;
		public const UInt16 StarTekEngineering = 0x002b;
		public const UInt16 JanusAssociates = 0x002c;
		public const UInt16 OmniPerception = 0x002d;
		public const UInt16 OmniMotorola = 0x002e;
		public const UInt16 CryptoMetrics = 0x002f;
		public const UInt16 BioKeyInternational = 0x0030;
		public const UInt16 Neurotechnologija = 0x0031;
		public const UInt16 AntheusTechnology = 0x0032;
		public const UInt16 DigitalPersona = 0x0033;
		public const UInt16 XTec = 0x0034;
		public const UInt16 Innovatrics = 0x0035;
		public const UInt16 EastShoreTechnologies = 0x0036;
		public const UInt16 Hitachi = 0x0037;
		/// <summary>
		/// The leading underscore is needed because a C# identifier cannot start with a digit.
		/// </summary>
		public const UInt16 _123ID = 0x0038;
		/// <summary>
		/// Another suffixed name with its own value: 0x0039, not the 0x0030 of the unsuffixed
		/// entry.
		/// </summary>
		public const UInt16 BioKeyInternational2 = 0x0039;
		public const UInt16 GriauleTecnologia = 0x003a;
		public const UInt16 Aware = 0x003b;
		public const UInt16 SondaTechnologies = 0x003c;
		public const UInt16 SecureDesign = 0x003d;
		public const UInt16 Veridt = 0x003e;
		public const UInt16 Id3Semiconductors = 0x003f;
		public const UInt16 GreenBitAmericas = 0x0040;
		public const UInt16 Atmel = 0x0041;
		public const UInt16 AuthenTec = 0x0042;
		public const UInt16 ImageWareSystems = 0x0043;
		public const UInt16 Suprema = 0x0044;
		public const UInt16 Biovision = 0x0045;
		public const UInt16 Fujitsu = 0x0046;
		public const UInt16 AOptix = 0x0047;
		public const UInt16 Digent = 0x0048;
		public const UInt16 WarwickWarp = 0x0049;
		public const UInt16 EasternGoldenFingerTechnologyBeijing = 0x004a;
		public const UInt16 FederalOfficeForInformationSecurity = 0x004b;
		public const UInt16 BioLogicaSistemas = 0x004c;
		public const UInt16 FutronicTechnology = 0x004d;
		public const UInt16 Iritech = 0x004e;
		public const UInt16 KPVti = 0x004f;
		public const UInt16 JFinger = 0x0050;
		public const UInt16 Oasis = 0x0052;
		public const UInt16 HutcabbConsulting = 0x0053;
		public const UInt16 BiometricsIdentityManagementAgency = 0x0054;
		public const UInt16 PrecisionInfomatic = 0x0055;
		public const UInt16 ChinaNationalInformationTechnologyStandardizationTechnicalCommittee = 0x0056;
		public const UInt16 DeltaID = 0x0057;
		public const UInt16 BeijingTechshinoTechnology = 0x0058;
		public const UInt16 GenkeySolutions = 0x0059;
		public const UInt16 NextBiometricsGroupASA = 0x005a;
		public const UInt16 BeijingHisignTechnology = 0x005b;
		public const UInt16 BiomorfLone = 0x005c;
		public const UInt16 ViRDITech = 0x005d;
		public const UInt16 INESCPorto = 0x005e;
		public const UInt16 AATechnology = 0x005f;
		public const UInt16 Aratek = 0x0060;
		public const UInt16 SopraSteria = 0x0061;
		public const UInt16 NetXSolutions = 0x0062;
		public const UInt16 Cognitec = 0x0063;
		public const UInt16 SamsungRnDInstituteIndia = 0x0064;
		public const UInt16 ChangchunHongdaInformationScienceAndTechnology = 0x0065;
		public const UInt16 Papillon = 0x0066;
		public const UInt16 HitachiBeijingTechInformationSystems = 0x0067;
		public const UInt16 NADRA = 0x0068;
		public const UInt16 BeijingIDWorld = 0x0069;
		public const UInt16 BeijingEyeCool = 0x006a;
		public const UInt16 Liquid = 0x006b;
		public const UInt16 RussianBiometricSociety = 0x006c;
		public const UInt16 TatvikBiosystems = 0x006d;
		public const UInt16 SupremaID = 0x006e;
		public const UInt16 PhysicalSecurityInteroperabilityAlliance = 0x006f;
		public const UInt16 WuxiBiokeeBiometricsTechnology = 0x0070;
		public const UInt16 MiaxisBiometerics = 0x0071;
		public const UInt16 PrecisionBiometricIndia = 0x0072;
		public const UInt16 MantraSoftechIndia = 0x0073;
		public const UInt16 OASYSCybernetics = 0x0074;
		public const UInt16 SupremaBV = 0x0075;
		public const UInt16 CMITechCompany = 0x0076;
		public const UInt16 TECH5SA = 0x0077;
		public const UInt16 NeokorosBrasil = 0x0078;
		public const UInt16 DigitIDTechnologies = 0x0079;
		public const UInt16 Imagid = 0x007a;
		/// <summary>
		/// The standards-committee owners sit past the consecutive range at 0x0101 and 0x0102, with
		/// VendorUnknown at 0x0103.
		/// </summary>
		public const UInt16 IsoIecJtc1SC37Biometrics = 0x0101;
		public const UInt16 IsoIecJtc1SC27ITSecurityTechniques = 0x0102;
		public const UInt16 VendorUnknown = 0x0103;
		/// <summary>
		/// The top of the range is set apart: Private at 0xFEFE, two testing codes at 0xFFF0 and
		/// 0xFFFE, and NotForUse at 0xFFFF, the largest UInt16 value.
		/// </summary>
		public const UInt16 Private = 0xFEFE;
		public const UInt16 Testing1 = 0xFFF0;
		public const UInt16 Testing2 = 0xFFFE;
		public const UInt16 NotForUse = 0xFFFF;

		/// <summary>
		/// Resolved from NBiometrics by its exact entry-point name on the first call, like the
		/// other identifier classes.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "CbeffBiometricOrganizationsTypeOf")]
		private static extern int CbeffBiometricOrganizationsTypeOf(out HNObject hValue);

		/// <summary>
		/// Native <c>HNType</c> associated with this <see cref="CbeffBiometricOrganizations"/>.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// Not cached here; every read calls NObject.GetObject with the extern stub again.
				return NObject.GetObject<NType>(CbeffBiometricOrganizationsTypeOf, true);
			}
		}
	}
}
