/*
 * Compare by member, not by size: Error is 1, Warning 2 and CriticalError 3.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifConformanceTestResult
	{
		Ok = 0,
		Error = 1,
		Warning = 2,
		CriticalError = 3
	}
}
