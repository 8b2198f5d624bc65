/*
 * Orientation: base (1), flipped (2) or undefined (0).
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifIrisOrientation
	{
		Undefined = 0,
		Base = 1,
		Flipped = 2
	}
}
