/*
 * Image source codes 0 to 9, with Unknown at 7 rather than 0 and Vendor at 128.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifImageSourceType
	{
		Unspecified = 0,
		UnknownPhoto = 1,
		DigitalPhoto = 2,
		ScannedPhoto = 3,
		UnknownVideo = 4,
		AnalogueVideo = 5,
		DigitalVideo = 6,
		Unknown = 7,
		Type20 = 8,
		Other = 9,
		Vendor = 128
	}
}
