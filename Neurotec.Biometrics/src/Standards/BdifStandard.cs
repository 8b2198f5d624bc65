/*
 * Chooses Iso (0) or Ansi (1), with -1 leaving the standard unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifStandard
	{
		Unspecified = -1,
		Iso = 0,
		Ansi = 1
	}
}
