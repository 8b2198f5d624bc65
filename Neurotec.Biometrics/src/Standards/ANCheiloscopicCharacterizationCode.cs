/*
 * Lip pattern bits: left uses 0x01 to 0x20, center 0x100, and right 0x1000 to 0x20000, so each
 * right code is its left code shifted 12 bits.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANCheiloscopicCharacterizationCode : int
	{
		Unspecified = 0,
		LeftVerticalGroove = 0x01,
		LeftPartialLengthVerticalGroove = 0x02,
		LeftBranchedGroove = 0x04,
		LeftIntersectedGroove = 0x08,
		LeftReticularGroove = 0x10,
		LeftOtherPattern = 0x20,
		CenterLipindicator = 0x100,
		RightVerticalGroove = 0x1000,
		RightPartialLengthVerticalGroove = 0x2000,
		RightBranchedGroove = 0x4000,
		RightIntersectedGroove = 0x8000,
		RightReticularGroove = 0x10000,
		RightOtherPattern = 0x20000,
	}
}
