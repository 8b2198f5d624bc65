/*
 * Flags that record processing done after capture, one bit per step; 0 means none, and Rotated |
 * Cropped gives 0x3.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable, System.Flags]
	public enum BdifFacePostAcquisitionProcessing
	{
		NoPostAcquisitionProcessing = 0x00000000,
		Rotated = 0x00000001,
		Cropped = 0x00000002,
		Downsampled = 0x00000004,
		WhiteBalanceAdjusted = 0x00000008,
		MultiplyCompressed = 0x00000010,
		Interpolated = 0x00000020,
		ContrastStretched = 0x00000040,
		PoseCorrected = 0x00000080,
		MultiViewImage = 0x00000100,
		AgeProgressed = 0x00000200,
		SuperResolutionProcessed = 0x00000400,
		/// <summary>
		/// Bits 0x800 to 0x8000 are unused, and these flags start at 0x10000.
		/// </summary>
		AxisAngleCorrected = 0x00010000,
		ColorShifted = 0x00020000,
		DistortionCorrected = 0x00040000,
		Grayscale = 0x00080000,
		IlluminationTransform = 0x00100000,
		ImageLevelFusion = 0x00200000,
		SimulatedNearIR = 0x00400000,
		Normalised = 0x00800000
	}
}
