/*
 * Image compression codes: 0 means no compression, -1 means unspecified, and 255 is Vendor.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANImageCompressionAlgorithm
	{
		Unspecified = -1,
		None = 0,
		Wsq20 = 1,
		JpegB = 2,
		JpegL = 3,
		JP2 = 4,
		JP2L = 5,
		Png = 6,
		Vendor = 255
	}
}
