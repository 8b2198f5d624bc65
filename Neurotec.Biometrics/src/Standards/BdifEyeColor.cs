/*
 * Eye color codes 1 to 10 with Other at 10, 0 unspecified and 255 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifEyeColor
	{
		Unspecified = 0,
		Black = 1,
		Blue = 2,
		Brown = 3,
		Gray = 4,
		Green = 5,
		Hazel = 6,
		Maroon = 7,
		MultiColored = 8,
		Pink = 9,
		Other = 10,
		Unknown = 255
	}

}
