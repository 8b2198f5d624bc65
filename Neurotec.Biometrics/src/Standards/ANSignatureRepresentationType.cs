/*
 * Signature form: scanned uncompressed (0), scanned compressed (1) or vector data (2).
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSignatureRepresentationType
	{
		ScannedUncompressed = 0,
		ScannedCompressed = 1,
		VectorData = 2
	}
}
