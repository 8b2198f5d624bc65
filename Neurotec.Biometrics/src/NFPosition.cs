/*
 * Int codes for finger, palm and multi-finger positions: single fingers 1 to 10, right hand 1 to 5
 * and left hand 6 to 10, plain impressions 11 to 15, palm regions 20 to 36, finger groups 40 to
 * 50, and negative values for groups whose fingers are unknown.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NFPosition
	{
		Unknown = 0,
		// Right hand
		RightThumb = 1,
		/// <summary>
		/// Each short name such as RightIndex is an alias with the same value as the full name, so
		/// the two compare equal.
		/// </summary>
		RightIndexFinger = 2,
		RightIndex = RightIndexFinger,
		RightMiddleFinger = 3,
		RightMiddle = RightMiddleFinger,
		RightRingFinger = 4,
		RightRing = RightRingFinger,
		RightLittleFinger = 5,
		RightLittle = RightLittleFinger,
		// Left hand
		LeftThumb = 6,
		LeftIndexFinger = 7,
		LeftIndex = LeftIndexFinger,
		LeftMiddleFinger = 8,
		LeftMiddle = LeftMiddleFinger,
		LeftRingFinger = 9,
		LeftRing = LeftRingFinger,
		LeftLittleFinger = 10,
		LeftLittle = LeftLittleFinger,
		// Both hands
		PlainRightThumb = 11,
		PlainLeftThumb = 12,
		PlainRightFourFingers = 13,
		PlainLeftFourFingers = 14,
		PlainThumbs = 15,
		// Palms
		UnknownPalm = 20,
		RightFullPalm = 21,
		RightWritersPalm = 22,
		LeftFullPalm = 23,
		LeftWritersPalm = 24,
		RightLowerPalm = 25,
		RightUpperPalm = 26,
		LeftLowerPalm = 27,
		LeftUpperPalm = 28,
		RightOther = 29,
		LeftOther = 30,
		RightInterdigital = 31,
		RightThenar = 32,
		RightHypothenar = 33,
		LeftInterdigital = 34,
		LeftThenar = 35,
		LeftHypothenar = 36,
		// Slaps
		RightIndexMiddleFingers = 40,
		RightMiddleRingFingers = 41,
		RightRingLittleFingers = 42,
		LeftIndexMiddleFingers = 43,
		LeftMiddleRingFingers = 44,
		LeftRingLittleFingers = 45,
		RightIndexLeftIndexFingers = 46,
		RightIndexMiddleRingFingers = 47,
		RightMiddleRingLittleFingers = 48,
		LeftIndexMiddleRingFingers = 49,
		LeftMiddleRingLittleFingers = 50,
		// Unknown slaps
		UnknownTwoFingers = -2,
		/// <summary>
		/// For the unknown multi-finger codes the absolute value is the finger count, as in -3 for
		/// three fingers.
		/// </summary>
		UnknownThreeFingers = -3,
		UnknownFourFingers = -4,
		// Unknown latent
		UnknownLatentFingers = -5,
	}
}
