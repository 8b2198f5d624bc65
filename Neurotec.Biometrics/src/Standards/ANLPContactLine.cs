/*
 * Shape of the contact line, from linear to mixed, with 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANLPContactLine
	{
		Unspecified = 0,
		LinearContactLine = 1,
		CurvedContactLine = 2,
		MixedShapeContactLine = 3
	}
}
