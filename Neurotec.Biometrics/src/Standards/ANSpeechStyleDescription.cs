/*
 * Lists speech styles as codes 1 to 12, with 0 for unknown and -1 for unspecified, so a zero
 * default reads as Unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSpeechStyleDescription
	{
		Unspecified = -1,
		Unknown = 0,
		PublicOratorySpeech = 1,
		ConversationTelephone = 2,
		ConversationFaceToFace = 3,
		Read = 4,
		PromptedRepeated = 5,
		StorytellingPictureDescription = 6,
		TaskInducedSpeech = 7,
		Interview = 8,
		RecitedMemorized = 9,
		SpontaneousFree = 10,
		Variable = 11,
		Other = 12
	}
}
