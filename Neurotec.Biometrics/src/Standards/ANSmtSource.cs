/*
 * Lists source codes 0 to 9, running from Scar at 0 to Implant at 9.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSmtSource
	{
		Scar = 0,
		Mark = 1,
		Tattoo = 2,
		Chemical = 3,
		Branded = 4,
		Cut = 5,
		Piersing = 6,
		Birthmark = 7,
		Zabiba = 8,
		Implant = 9
	}
}
