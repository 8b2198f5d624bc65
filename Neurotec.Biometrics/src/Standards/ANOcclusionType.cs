/*
 * Occlusion kinds 1 to 5, with 255 for other and no zero member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANOcclusionType
	{
		Lashes = 1,
		HeadCovering = 2,
		Specular = 3,
		Shadow = 4,
		Reflection = 5,
		Other = 255
	}
}
