/*
 * Which eye: right (1), left (2) or unknown (0).
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifEyePosition
	{
		Unknown = 0,
		Right = 1,
		Left = 2
	}
}
