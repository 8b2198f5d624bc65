/*
 * Levels 0 to 7 bin head width into ranges, from WidthOfHead180 at 0 to WidthOfHead751 at 7.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFaceSpatialSamplingRateLevel
	{
		WidthOfHead180 = 0,
		WidthOfHead181To240 = 1,
		WidthOfHead241To300 = 2,
		WidthOfHead301To370 = 3,
		WidthOfHead371To480 = 4,
		WidthOfHead481To610 = 5,
		WidthOfHead611To750 = 6,
		WidthOfHead751 = 7
	}
}
