/*
 * Awareness of being recorded, with 0 unknown and -1 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANRecordingAwareness
	{
		Unspecified = -1,
		Unknown = 0,
		Aware = 1,
		Unaware = 2
	}
}
