/*
 * Byte order code: 0 is big endian, 1 is little endian, and -1 is unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANEndianCode
	{
		Unspecified = -1,
		BigEndian = 0,
		LittleEndian = 1
	}
}
