/*
 * Assigns codes 0 to 9 to its members, with NA taking the default value 0.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANFMajorCase
	{
		NA = 0,
		Eji = 1,
		Tip = 2,
		FV1 = 3,
		FV2 = 4,
		FV3 = 5,
		FV4 = 6,
		Prx = 7,
		Dst = 8,
		Med = 9
	}
}
