/*
 * Flags with Specified at 0x0001 and one bit per expression; for example, Specified | Smile gives
 * 0x0005.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable, System.Flags]
	public enum BdifFaceExpressionBitMask
	{
		Unspecified = 0x0000,
		Specified = 0x0001,
		Neutral = 0x0002,
		Smile = 0x0004,
		RaisedBrows = 0x0008,
		EyesAway = 0x0010,
		Squinting = 0x0020,
		Frowning = 0x0040,
		Vendor = 0x8000
	}
}
