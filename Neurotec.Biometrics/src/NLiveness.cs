/*
 * Groups the liveness enums: the action flags, the input-type bits, the mode, and how several
 * outputs are combined into one.
 */
using System;

namespace Neurotec.Biometrics
{
	#region Enumerations

	[Serializable]
	[Flags]
	public enum NLivenessAction
	{
		None = 0,
		KeepStill = 0x00000001,
		Blink = 0x00000002,
		RotateYaw = 0x00000004,
		KeepRotatingYaw = 0x00000008,
		TurnToCenter = 0x00000010,
		TurnLeft = 0x00000020,
		TurnRight = 0x00000040,
		TurnUp = 0x00000080,
		TurnDown = 0x00000100,
		MoveCloser = 0x00000200,
		MoveBack = 0x00000400,
	}

	[Serializable]
	public enum NLivenessInputTypes
	{
		/// <summary>
		/// One bit per type, 0x1 to 0x200000; with no Flags attribute, ToString shows a combined
		/// value as a number rather than as names.
		/// </summary>
		Type0 = 0x00000001,
		Type1 = 0x00000002,
		Type2 = 0x00000004,
		Type3 = 0x00000008,
		Type4 = 0x00000010,
		Type5 = 0x00000020,
		Type6 = 0x00000040,
		Type7 = 0x00000080,
		Type8 = 0x00000100,
		Type9 = 0x00000200,
		Type10 = 0x00000400,
		Type11 = 0x00000800,
		Type12 = 0x00001000,
		Type13 = 0x00002000,
		Type14 = 0x00004000,
		Type15 = 0x00008000,
		Type16 = 0x00010000,
		Type17 = 0x00020000,
		Type18 = 0x00040000,
		Type19 = 0x00080000,
		Type20 = 0x00100000,
		Type21 = 0x00200000,
	}

	[Serializable]
	public enum NLivenessMode
	{
		None = 0,
		Passive = 1,
		Active = 2,
		/// <summary>
		/// PassiveAndActive is 3, equal to Passive | Active, though this enum holds plain codes.
		/// </summary>
		PassiveAndActive = 3,
		Simple = 4,
		Custom = 5,
		PassiveWithBlink = 6,
	}

	[Serializable]
	public enum NLivenessOutputTypes : int
	{
		Min = 0,
		Max = 1,
		Avg = 2,
		Weighted = 3,
	}
	#endregion
}
