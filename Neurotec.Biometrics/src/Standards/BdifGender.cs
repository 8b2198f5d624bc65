/*
 * Gender codes 1 to 3, with 0 unspecified and 255 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifGender
	{
		Unspecified = 0,
		Male = 1,
		Female = 2,
		Other = 3,
		Unknown = 255
	}
}
