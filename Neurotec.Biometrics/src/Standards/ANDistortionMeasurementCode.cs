/*
 * Tells whether a distortion was estimated (1) or calculated (2), with no zero member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANDistortionMeasurementCode
	{
		Estimated = 1,
		Calculated = 2
	}
}
