/*
 * Grades distortion severity from mild (1) to severe (3), with zero unnamed.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANDistortionSeverityCode
	{
		Mild = 1,
		Moderate = 2,
		Severe = 3
	}
}
