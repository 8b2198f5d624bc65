/*
 * Occlusion opacity, from total (1) to partial shadow (4), with no zero member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANOcclusionOpacity
	{
		Total = 1,
		Interference = 2,
		PartialLight = 3,
		PartialShadow = 4
	}
}
