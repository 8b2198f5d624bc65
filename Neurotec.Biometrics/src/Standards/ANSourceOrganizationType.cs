/*
 * Organization type codes 0 to 3, with 0 unknown and 255 other.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSourceOrganizationType
	{
		Unknown = 0,
		PrivateIndividual = 1,
		IndustryCommercial = 2,
		Government = 3,
		Other = 255
	}
}
