/*
 * Records how minutiae were produced, from automatic to manual, with 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANFPMinutiaeMethod
	{
		Unspecified = 0,
		Automatic = 1,
		NotEdited = 2,
		Edited = 3,
		Manual = 4
	}
}
