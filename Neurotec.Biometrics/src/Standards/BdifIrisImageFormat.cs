/*
 * Iris image formats; codes 4 to 6 are unnamed, and CroppedAndMasked is 7.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifIrisImageFormat
	{
		Unspecified = 0,
		Uncropped = 1,
		Vga = 2,
		Cropped = 3,
		CroppedAndMasked = 7
	}
}
