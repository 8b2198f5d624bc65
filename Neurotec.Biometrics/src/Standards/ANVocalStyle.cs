/*
 * Vocal style codes 1 to 11, with 0 unknown and -1 unspecified, so Unknown is the default value.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANVocalStyle
	{
		Unspecified = -1,
		Unknown = 0,
		Spoken = 1,
		Whispered = 2,
		Sung = 3,
		Chanted = 4,
		Rapped = 5,
		Mantra = 6,
		FalsettoHeadVoice = 7,
		SpokenWithLaughter = 8,
		MegaphonePublicAddressSystem = 9,
		ShoutingYelling = 10,
		Other = 11
	}
}
