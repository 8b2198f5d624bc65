/*
 * A single code, not flags: 3 means SmileOpenedJaw, not Neutral with Smile; Vendor is 0x8000 and
 * Unknown is 0xFFFF.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFaceExpression
	{
		Unspecified = 0x0000,
		Neutral = 0x0001,
		Smile = 0x0002,
		SmileOpenedJaw = 0x0003,
		RaisedBrows = 0x0004,
		EyesAway = 0x0005,
		Squinting = 0x0006,
		Frowning = 0x0007,
		Vendor = 0x8000,
		Unknown = 0xFFFF
	}
}
