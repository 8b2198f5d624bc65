/*
 * Tattoo class codes 0 to 7, where 0 is Human and unspecified is 255.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANTattooClass
	{
		Human = 0,
		Animal = 1,
		Plant = 2,
		Flag = 3,
		Object = 4,
		Abstract = 5,
		Symbol = 6,
		Other = 7,
		Unspecified = 255
	}
}
