/*
 * Flags that build a subtype from a side bit (Left 1, Right 2) and a digit bit; for example,
 * RightMiddleFinger is 2 | 16 = 18.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable, System.Flags]
	public enum CbeffBiometricSubType : int
	{
		NoInformationGiven = 0,

		Left = 1,
		Right = 2,
		Thumb = 4,
		PointerFinger = 8,
		MiddleFinger = 16,
		RingFinger = 32,
		LittleFinger = 64,
		VeinMask = 128,

		/// <summary>
		/// Vein sites reuse finger bits 4, 8 and 16, so VeinPalm equals Thumb, and only the
		/// VeinMask bit tells them apart.
		/// </summary>
		VeinPalm = 4,
		VeinBackOfHand = 8,
		VeinWrist = 16,

		LeftThumb = Left | Thumb,
		LeftPointerFinger = Left | PointerFinger,
		LeftMiddleFinger = Left | MiddleFinger,
		LeftRingFinger = Left | RingFinger,
		LeftLittleFinger = Left | LittleFinger,
		RightThumb = Right | Thumb,
		RightPointerFinger = Right | PointerFinger,
		RightMiddleFinger = Right | MiddleFinger,
		RightRingFinger = Right | RingFinger,
		RightLittleFinger = Right | LittleFinger,

		/// <summary>
		/// For example, LeftPalm is 128 | 1 | 4 = 133.
		/// </summary>
		LeftPalm = VeinMask | Left | VeinPalm,
		LeftBackOfHand = VeinMask | Left | VeinBackOfHand,
		LeftWrist = VeinMask | Left | VeinWrist,
		RightPalm = VeinMask | Right | VeinPalm,
		RightBackOfHand = VeinMask | Right | VeinBackOfHand,
		RightWrist = VeinMask | Right | VeinWrist
	}
}
