/*
 * Feature point kinds 1 to 7, covering 2D and 3D points and landmark naming forms, with no zero
 * member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFaceFeaturePointType
	{
		Point2D = 1,
		Anthropometric2DLandmark = 2,
		Anthropometric3DLandmark = 3,
		Point3D = 4,
		AnthropometricLandmarkName = 5,
		AnthropometricLandmarkPointName = 6,
		AnthropometricLandmarkPointId = 7
	}
}
