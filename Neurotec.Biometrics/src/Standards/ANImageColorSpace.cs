/*
 * Image color space codes, with 0 unspecified and 255 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANImageColorSpace
	{
		Unspecified = 0,
		Gray = 1,
		Rgb = 2,
		SRgb = 3,
		Ycc = 4,
		SYcc = 5,
		Unknown = 255
	}
}
