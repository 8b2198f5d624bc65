/*
 * Subject pose codes 1 to 5, including Determined3D, with 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSubjectPose
	{
		Unspecified = 0,
		FullFaceFrontal = 1,
		RightProfile = 2,
		LeftProfile = 3,
		Angled = 4,
		Determined3D = 5
	}
}
