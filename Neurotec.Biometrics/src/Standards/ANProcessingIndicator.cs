/*
 * Tri-state code: 0 is NoRedactionDiscontinuity, 1 is RedactionDiscontinuity and 2 is
 * undetermined.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANProcessingIndicator
	{
		NoRedactionDiscontinuity = 0,
		RedactionDiscontinuity = 1,
		Undetermined = 2
	}
}
