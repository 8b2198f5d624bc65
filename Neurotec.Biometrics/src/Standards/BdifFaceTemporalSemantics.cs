/*
 * Temporal relationship codes 0 to 4, plus a separate 0xFFFF member,
 * RegularIntervalsExceedingFFFE.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFaceTemporalSemantics
	{
		OneRepresentationIsPresent = 0,
		RelationshipUnspecified = 1,
		IrregularIntervalsSingleSession = 2,
		IrregularIntervalsMultipleSessions = 3,
		NumberOfMilliseconds = 4,
		RegularIntervalsExceedingFFFE = 0xFFFF
	}
}
