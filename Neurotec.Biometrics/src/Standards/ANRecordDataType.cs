/*
 * Record data encoding: 0 is binary, 1 is ASCII and 2 is AsciiBinary.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANRecordDataType
	{
		Binary = 0,
		Ascii = 1,
		AsciiBinary = 2
	}
}
