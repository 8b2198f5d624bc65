/*
 * Markup collection tiers 1 to 5, from eye centers up to feature points and contours, with 0
 * unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANTieredMarkupCollection
	{
		Unspecified = 0,
		EyeCenters = 1,
		EyesMounth = 2,
		EyesNoseMouth = 3,
		EyesNoseMouthHead = 4,
		FeaturePointsAndFaceCountours = 5
	}
}
