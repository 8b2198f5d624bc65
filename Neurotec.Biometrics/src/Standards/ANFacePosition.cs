/*
 * Describes how much of the head a face image shows, with 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANFacePosition
	{
		Unspecified = 0,
		HeadAndShoulders = 1,
		Head = 2,
		Face = 3,
		NonFrontalHead = 4,
		PartialFace = 5
	}
}
