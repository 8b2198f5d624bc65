/*
 * Whether a body is whole (1) or a fragment (2), with 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSubjectBodyStatusCode
	{
		Unspecified = 0,
		Whole = 1,
		Fragment = 2
	}
}
