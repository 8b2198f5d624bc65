/*
 * Scan type codes 1 to 4, with 0 undefined.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifIrisScanType
	{
		Undefined = 0,
		Progressive = 1,
		InterlaceFrame = 2,
		InterlaceField = 3,
		Corrected = 4
	}
}
