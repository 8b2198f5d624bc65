/*
 * Segmentation outcome codes 1 to 3, with 0 unknown.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPSegmentationStatus
	{
		Unknown = 0,
		Successful = 1,
		MultiFingerImpression = 2,
		Failed = 3
	}
}
