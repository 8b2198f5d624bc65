/*
 * Units code in which 3, InchesAndMillimeters, numerically equals Inches | Millimeters; 0 is
 * unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANMeasurementUnits
	{
		Unspecified = 0,
		Inches = 1,
		Millimeters = 2,
		InchesAndMillimeters = 3
	}
}
