/*
 * Reasons for a finger annotation, codes 1 to 6, with 0 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPAnnotationCode
	{
		Unknown = 0,
		AmputatedFinger = 1,
		UnableToPrint = 2,
		Bandaged = 3,
		PhysicallyChallenged = 4,
		Diseased = 5,
		Other = 6
	}
}
