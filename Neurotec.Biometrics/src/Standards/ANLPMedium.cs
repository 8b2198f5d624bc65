/*
 * Medium codes with 0 unspecified and 9 for other; codes 4 to 8 are unnamed.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANLPMedium
	{
		Unspecified = 0,
		Lipstick = 1,
		Moisture = 2,
		FoodResidue = 3,
		Other = 9
	}
}
