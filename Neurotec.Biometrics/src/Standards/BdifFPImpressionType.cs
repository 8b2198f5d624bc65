/*
 * Impression type codes that are not contiguous: 16 to 19 and 40 have no member, and
 * LiveScanPlantar sits apart at 99.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPImpressionType
	{
		LiveScanPlain = 0,
		LiveScanRolled = 1,
		NonliveScanPlain = 2,
		NonliveScanRolled = 3,
		LatentImpression = 4,
		LatentTracing = 5,
		LatentPhoto = 6,
		LatentLift = 7,
		LiveScanVerticalSwipe = 8,
		LiveScanContactless = 9,
		/// <summary>
		/// Codes 10 to 15 repeat the live, nonlive and latent pattern for palms.
		/// </summary>
		LiveScanPalm = 10,
		NonliveScanPalm = 11,
		LatentPalmImpression = 12,
		LatentPalmTracing = 13,
		LatentPalmPhoto = 14,
		LatentPalmLift = 15,
		/// <summary>
		/// Codes 20 to 27 are grouped by contact or contactless, then optical or non-optical, then
		/// plain or rolled.
		/// </summary>
		LiveScanOpticalContactPlain = 20,
		LiveScanOpticalContactRolled = 21,
		LiveScanNonOpticalContactPlain = 22,
		LiveScanNonOpticalContactRolled = 23,
		LiveScanOpticalContactlessPlain = 24,
		LiveScanOpticalContactlessRolled = 25,
		LiveScanNonOpticalContactlessPlain = 26,
		LiveScanNonOpticalContactlessRolled = 27,
		Other = 28,
		Unknown = 29,
		VerticalRoll = 30,
		NonLiveScanPlantar = 31,
		/// <summary>
		/// Latent codes 32 to 39 follow the impression, tracing, photo, lift order that codes 4 to
		/// 7 use.
		/// </summary>
		LatentPlantarImpression = 32,
		LatentPlantarTracing = 33,
		LatentPlantarPhoto = 34,
		LatentPlantarLift = 35,
		LatentUnknownFrictionRidgeImpression = 36,
		LatentUnknownFrictionRidgeTracing = 37,
		LatentUnknownFrictionRidgePhoto = 38,
		LatentUnknownFrictionRidgeLift = 39,
		MovingSubjectContactlessRolled = 41,
		MovingSubjectContactlessPlain = 42,
		LiveScanPlantar = 99
	}
}
