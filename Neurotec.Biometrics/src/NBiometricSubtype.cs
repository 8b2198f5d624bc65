/*
 * Flag bits for side, finger and hand region. Left and Right take the two lowest bits and each
 * finger or region has its own bit, so LeftThumb | RightThumb is 0x84.
 */
using System;
using Neurotec.Collections;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Flags]
	public enum NBiometricSubtype : int
	{
		None = 0,
		Left = 0x00000001,
		Right = 0x00000002,
		// Fingers
		LeftThumb = 0x00000004,
		LeftPointerFinger = 0x00000008,
		LeftMiddleFinger = 0x00000010,
		LeftRingFinger = 0x00000020,
		LeftLittleFinger = 0x00000040,
		RightThumb = 0x00000080,
		RightPointerFinger = 0x00000100,
		RightMiddleFinger = 0x00000200,
		RightRingFinger = 0x00000400,
		RightLittleFinger = 0x00000800,
		// Palms
		LeftPalm = 0x00001000,
		/// <summary>
		/// Hand regions continue the bit sequence from 0x1000, after the ten finger bits end at
		/// 0x800.
		/// </summary>
		LeftBackOfHand = 0x00002000,
		LeftWrist = 0x00004000,
		RightPalm = 0x00008000,
		RightBackOfHand = 0x00010000,
		RightWrist = 0x00020000,
	}
}
