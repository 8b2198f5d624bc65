/*
 * Signature owner code: Subject is 0 and Official is 1.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSignatureType
	{
		Subject = 0,
		Official = 1
	}
}
