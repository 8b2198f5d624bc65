/*
 * Integrity protection choice: MAC (0) or Signed (1).
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum CbeffIntegrityOptions
	{
		MAC = 0,
		Signed = 1
	}
}
