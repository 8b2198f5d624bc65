/*
 * Conformance test levels from Generic (1) upward, with 0 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifConformanceTestLevel
	{
		Unknown = 0,
		Generic = 1,
		NLevel1 = 2,
		NLevel2 = 3
	}
}
