/*
 * Hair color codes 1 to 18 with Bald at 1 and Other at 18; 0 is unspecified and 255 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifHairColor
	{
		Unspecified = 0,
		Bald = 1,
		Black = 2,
		Blonde = 3,
		Brown = 4,
		Gray = 5,
		Red = 6,
		Blue = 7,
		Green = 8,
		Orange = 9,
		Pink = 10,
		Purple = 11,
		Sandy = 12,
		Auburn = 13,
		White = 14,
		Strawberry = 15,
		Streaked = 16,
		KnownColoured = 17,
		Other = 18,
		Unknown = 255
	}
}
