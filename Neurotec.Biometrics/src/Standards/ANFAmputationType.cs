/*
 * Distinguishes amputation (0), unable to print (1) and scar (2), with amputation as the default
 * value.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANFAmputationType
	{
		Amputation = 0,
		UnableToPrint = 1,
		Scar = 2
	}
}
