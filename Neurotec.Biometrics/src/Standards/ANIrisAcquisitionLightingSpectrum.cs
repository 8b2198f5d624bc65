/*
 * Lighting spectrum codes for iris capture, with 0 unspecified and 255 other.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANIrisAcquisitionLightingSpectrum
	{
		Unspecified = 0,
		Nir = 1,
		Vis = 2,
		Defined = 3,
		anialsRed = 4,
		anialsUndefined = 5,
		Other = 255
	}
}
