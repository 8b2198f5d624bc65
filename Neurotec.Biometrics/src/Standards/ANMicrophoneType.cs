/*
 * Microphone kinds 1 to 4, with 0 unknown and -1 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANMicrophoneType
	{
		Unspecified = -1,
		Unknown = 0,
		Carbon = 1,
		Electret = 2,
		Dynamic = 3,
		Other = 4
	}
}
