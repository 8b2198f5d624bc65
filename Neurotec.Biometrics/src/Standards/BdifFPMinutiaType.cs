/*
 * Minutia kinds 1 to 3, with 0 unknown and -1 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPMinutiaType
	{
		Unspecified = -1,
		Unknown = 0,
		End = 1,
		Bifurcation = 2,
		Other = 3
	}
}
