/*
 * Names three distortion kinds as codes 1 to 3, with no zero member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANDistortionCode
	{
		Barrel = 1,
		Inflated = 2,
		Pincushion = 3
	}
}
