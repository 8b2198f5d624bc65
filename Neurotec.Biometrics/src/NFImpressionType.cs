/*
 * Int codes for how a friction-ridge impression was captured, covering live scans, non-live scans,
 * latents and palms.
 */
using System;
using System.Xml.Serialization;


namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NFImpressionType : int
	{
		LiveScanPlain = 0,
		LiveScanRolled = 1,
        NonliveScanPlain = 2,
		NonliveScanRolled = 3,
		LatentImpression = 4,
		LatentTracing = 5,
		LatentPhoto = 6,
		LatentLift = 7,
		/// <summary>
		/// Swipe is an alias with the same value 8 as LiveScanVerticalSwipe.
		/// </summary>
		LiveScanVerticalSwipe = 8, Swipe = 8,
		LiveScanContactless = 9,
		LiveScanPalm = 10,
		NonliveScanPalm = 11,
		LatentPalmImpression = 12,
		LatentPalmTracing = 13,
		LatentPalmPhoto = 14,
		LatentPalmLift = 15,
		/// <summary>
		/// Values 16 to 19 are unassigned, and the detailed live-scan codes start at 20.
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
		/// <summary>
		/// Values 30 to 40 are unassigned before the two contactless-moving codes.
		/// </summary>
		RolledContactlessMoving = 41,
		PlainContactlessMoving = 42
	}
}
