/*
 * Gives each pathology its own bit, from 1 up to 65536, plus 8388608 for other, so members can be
 * OR-ed together: Scars | Mole gives 34. 0 is unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANLipPathology
	{
		Unspecified = 0,
		HerpeticLesions = 1,
		Scars = 2,
		SevereCracking = 4,
		BloodVaricosities = 8,
		IntenseWhirls = 16,
		Mole = 32,
		CutsAndScabs = 64,
		CleftLipUnilateralIncompleteLeft = 128,
		CleftLipUnilateralIncompleteRight = 256,
		CleftLipUnilateralCompleteLeft = 512,
		CleftLipUnilateralCompleteRight = 1024,
		CleftLipBilateralIncomplete = 2048,
		CleftLipBilateralComplete = 4096,
		PiercingUpperLip = 8192,
		PiercingLowerLip = 16384,
		TattooUpperLip = 32768,
		TattooLowerLip = 65536,
		Other = 8388608
	}
}
