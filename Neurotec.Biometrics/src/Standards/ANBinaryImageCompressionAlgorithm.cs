/*
 * Compression codes: -1 Unspecified, 0 None, 1 Facsimile and 255 Vendor.
 */
using System;
namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANBinaryImageCompressionAlgorithm : int
	{
		Unspecified = -1,
		None = 0,
		Facsimile = 1,
		Vendor = 255,
	}
}
