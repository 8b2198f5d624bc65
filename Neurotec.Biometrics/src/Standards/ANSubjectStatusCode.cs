/*
 * Subject status: living (1), non-living (2) or unknown (0).
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSubjectStatusCode
	{
		Unknown = 0,
		LivingPerson = 1,
		NonLivingPerson = 2
	}
}
