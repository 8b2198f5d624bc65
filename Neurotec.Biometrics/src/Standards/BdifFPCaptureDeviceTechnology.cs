/*
 * Lists fingerprint capture device technologies, with 0 undefined.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPCaptureDeviceTechnology
	{
		Undefined = 0,
		/// <summary>
		/// Codes 1 to 12 form four light groups of three, each ordered TIR, direct view on platen,
		/// then touchless.
		/// </summary>
		WhiteLightOpticalTir = 1,
		WhiteLightOpticalDirectViewOnPlaten = 2,
		WhiteLightOpticalTouchless = 3,
		MonochromaticVisibleOpticalTir = 4,
		MonochromaticVisibleOpticalDirectViewOnPlaten = 5,
		MonochromaticVisibleOpticalTouchless = 6,
		MonochromaticIrOpticalTir = 7,
		MonochromaticIrOpticalDirectViewOnPlaten = 8,
		MonochromaticIrOpticalTouchless = 9,
		MultispectralOpticalTir = 10,
		MultispectralOpticalDirectViewOnPlaten = 11,
		MultispectralOpticalTouchless = 12,
		/// <summary>
		/// Codes 13 to 20 each name a single technology with no three-way grouping.
		/// </summary>
		ElectroLuminescent = 13,
		SemiconductorCapacitive = 14,
		SemiconductorRf = 15,
		SemiconductorThermal = 16,
		PressureSensitive = 17,
		Ultrasound = 18,
		Mechanical = 19,
		GlassFiber = 20
	}
}
