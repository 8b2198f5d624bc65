/*
 * Ridge ending convention: 0 for valley skeleton bifurcation points, 1 for ridge skeleton end
 * points.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPMinutiaRidgeEndingType
	{
		ValleySkeletonBifurcationPoints = 0,
		RidgeSkeletonEndPoints = 1
	}
}
