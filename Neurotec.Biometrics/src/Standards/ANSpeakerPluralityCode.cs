/*
 * Speaker plurality: 1 is multiple, 2 is single and 0 is unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSpeakerPluralityCode
	{
		Unspecified = 0,
		Multiple = 1,
		Single = 2
	}
}
