/*
 * Names facial contours as codes 1 to 12 with no zero member; nostrils list right before left,
 * eyebrows left before right.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANFeatureContourCode
	{
		EyeTop = 1,
		EyeBottom = 2,
		UpperLipTop = 3,
		UpperLipBottom = 4,
		LowerLipTop = 5,
		LowerLipBottom = 6,
		RightNostril = 7,
		LeftNostril = 8,
		LeftEyebrow = 9,
		RightEyebrow = 10,
		Chin = 11,
		FaceOutline = 12
	}
}
