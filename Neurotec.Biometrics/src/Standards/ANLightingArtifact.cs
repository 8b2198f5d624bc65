/*
 * Three lighting artifact codes, 1 to 3; no member has the value 0.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANLightingArtifact
	{
		FaceShadows = 1,
		HotSpots = 2,
		ReflectionsFromEyeGlasses = 3
	}
}
