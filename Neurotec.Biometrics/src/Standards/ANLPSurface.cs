/*
 * Surface codes 1, 2, 4 and 2048 are distinct powers of two, and 0 is unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANLPSurface
	{
		Unspecified = 0,
		GlassPhotographicMount = 1,
		HumanSkin = 2,
		Clothing = 4,
		Other = 2048
	}
}
