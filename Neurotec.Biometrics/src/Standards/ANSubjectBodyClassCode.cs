/*
 * Body class codes 1 to 3, with 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSubjectBodyClassCode
	{
		Unspecified = 0,
		NaturalTissue = 1,
		Decomposed = 2,
		Skeletal = 3
	}
}
