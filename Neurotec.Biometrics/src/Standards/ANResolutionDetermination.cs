/*
 * Six ways a resolution was determined, codes 1 to 6, with no zero member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANResolutionDetermination
	{
		FlatbedScanner = 1,
		FixedResolutionDevice = 2,
		Ruler = 3,
		StandardForm = 4,
		Human = 5,
		AutomatedProcess = 6
	}
}
