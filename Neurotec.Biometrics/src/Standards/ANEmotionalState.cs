/*
 * Lists emotional states 1 to 10, with -1 for unspecified kept apart from 0 for unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANEmotionalState
	{
		Unspecified = -1,
		Unknown = 0,
		Calm = 1,
		Hurried = 2,
		Happy = 3,
		Angry = 4,
		Fearful = 5,
		AgitatedCombative = 6,
		Defensive = 7,
		Crying = 8,
		Variable = 9,
		Other = 10
	}
}
