/*
 * Two-state indicator where 0 is NoDiary and 1 is Diary.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANDiarizationIndicator
	{
		NoDiary = 0,
		Diary = 1
	}
}
