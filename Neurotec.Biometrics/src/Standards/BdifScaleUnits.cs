/*
 * Scale units: 0 none, 1 pixels per inch, 2 pixels per centimeter and -1 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifScaleUnits
	{
		Unspecified = -1,
		None = 0,
		PixelsPerInch = 1,
		PixelsPerCentimeter = 2
	}
}
