/*
 * Declares serializable enumerations whose members carry explicit integer codes for fields of
 * biometric standard records. There is no behavior or shared state. The rule to keep is that each
 * member's number stays fixed, because serialization of an enum field records its underlying
 * integer, not its name.
 */
using System;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace Neurotec.Biometrics.Standards
{
	#region Enumerations

	[Serializable]
	public enum EBdifFPCaptureDeviceTechnology
	{
		/// <summary>
		/// Unspecified is -1 and Unknown is 0, so default(EBdifFPCaptureDeviceTechnology) and any
		/// uninitialized field read as Unknown, not Unspecified. The same holds for every enum here
		/// that pairs -1 with a zero member.
		/// </summary>
		Unspecified = -1,
		Unknown = 0,
		Other = 1,
		ScannedInkOnPaper = 2,
		OpticalTirBrightField = 3 ,
		OpticalTirDarkField = 4 ,
		OpticalImage = 5,
		OpticalLowFrequency3DMapped = 6,
		OpticalHighFrequency3DMapped = 7,
		/// <summary>
		/// Value 8 has no member, so (EBdifFPCaptureDeviceTechnology)8 is an unnamed value,
		/// Enum.IsDefined returns false for it, and ToString gives "8".
		/// </summary>
		Capacitive = 9,
		CapacitiveRF = 10 ,
		ElectroLuminescence = 11,
		ReflectedUltrasonic = 12 ,
		ImpediographicUltrasonic = 13 ,
		Thermal = 14 ,
		DirectPressure = 15,
		IndirectPressure = 16 ,
		LiveTape = 17 ,
		LatentImpression = 18,
		LatentPhoto = 19,
		LatentMolded = 20 ,
		LatentTracing = 21 ,
		LatentLift = 22,
	}
	[Serializable]
	public enum CbeffProcessedLevel
	{
		NoInformationGiven = 0,
		Raw = 1,
		Intermediate = 2,
		/// <summary>
		/// Codes 3, 5, 6 and 7 are unnamed; casting them yields values that ToString prints as bare
		/// numbers.
		/// </summary>
		Processed = 4,
		Score = 8,
		Decision = 9,
		Biographic = 10,
	}
	[Serializable]
	public enum CbeffPurpose
	{
		NoInformationGiven = 0,
		Verify = 1,
		Identify = 2,
		Enroll = 3,
		EnrollForVerificationOnly = 4,
		EnrollForIdentificationOnly = 5,
		Audit = 6,
	}
	[Serializable]
	public enum EBdifPADCaptureContext
	{
		Unspecified = -1,
		Enrolment = 0,
		Verification = 1,
		Identification = 2,
	}
	[Serializable]
	public enum EBdifPADCriteriaCategory
	{
		Unspecified = -1,
		Unknown = 0,
		Individual = 1,
		Common = 2
	}
	[Serializable]
	public enum EBdifPADDecision
	{
		Unspecified = -1,
		NoAttack = 0,
		Attack = 1,
		FailureToAssess = 2
	}
	[Serializable]
	public enum EBdifPADSupervisionLevel
	{
		Unspecified = -1,
		Unknown = 0,
		Controlled = 1,
		Assisted = 2,
		Observed = 3,
		Unattended = 4,
	}
	[Serializable]
	public enum FcrFaceImageType
	{
		Basic = 0,
		FullFrontal = 1,
		TokenFrontal = 2,
		Other = 3,
		PostProcessedFrontal = 4,

		/// <summary>
		/// These three sit at 128 to 130 and MRTD/General at 48 and 49. Declaration order does not
		/// matter because each value is explicit.
		/// </summary>
		Basic3D = 128,
		FullFrontal3D = 129,
		TokenFrontal3D = 130,

		MRTD = 48,
		General = 49
	}
	[Serializable]
	public enum FcrImageCaptureDeviceSpectral
	{
		/// <summary>
		/// The nonzero values are distinct bits but the type has no [Flags], so a combination such
		/// as 3 prints as "3", not as two names.
		/// </summary>
		Unspecified = 0,
		WhiteLight = 1,
		NearInfrared = 2,
		Thermal = 4
	}
	[Serializable]
	public enum FcrImageColorSpace
	{
		Unspecified = 0,
		Rgb24Bit = 1,
		Yuv422 = 2,
		Grayscale8Bit = 3,
		Other = 4,
		Rgb48Bit = 5,
		Grayscale16Bit = 6,
		Vendor = 128,
		Unknown = 255
	}
	[Serializable]
	public enum FcrImageDataType
	{
		Jpeg = 0,
		Jpeg2000 = 1,
		Jpeg2000Lossless = 2,
		Png = 3,
		Pgm = 4,
		Ppm = 5,
		Other = 6,
		Unknown = 255
	}
	[Serializable]
	public enum FcrImageLossyTransformationAttempts
	{
		Unspecified = -1,
		Unknown = 0,
		Zero = 1,
		One = 2,
		MoreThanOne = 3
	}
	[Serializable]
	public enum FirImageCompressionAlgorithm
	{
		NotBitPacked = 0,
		BitPacked = 1,
		Wsq = 2,
		Jpeg = 3,
		Jpeg2000 = 4,
		Png = 5,
		Jpeg2000Lossless = 6
	}
	[Serializable]
	[Flags]
	public enum FmcrFeatureHandling
	{
		/// <summary>
		/// Under [Flags] members combine bitwise, e.g. RidgeCounts | CorePoints is 3, and None (0)
		/// means no bit is set.
		/// </summary>
		None = 0,
		RidgeCounts = 1,
		CorePoints = 2,
		DeltaPoints = 4,
		CellQuality = 8
	}
	[Serializable]
	public enum FmcrMinutiaFormat
	{
		CompactSize = 0,
		NormalSize = 1
	}
	[Serializable]
	[Flags]
	public enum FmcrMinutiaOrder
	{
		None = 0,
		Ascending = 1,
		Descending = 2,
		CartesianXY = 4,
		CartesianYX = 8,
		/// <summary>
		/// Angle is 12, which equals CartesianXY | CartesianYX (4 | 8). A value holding both bits
		/// prints as Angle, and HasFlag(Angle) is true only when both bits are set.
		/// </summary>
		Angle = 12,
		Polar = 16,
		XOrYCoordinateExtension = 32
	}
	[Serializable]
	[Flags]
	public enum FmrCaptureEquipmentCompliance
	{
		None = 0,
		/// <summary>
		/// Fbi and Iso are separate bits, so having both gives 129.
		/// </summary>
		Fbi = 128,
		Iso = 1
	}
	[Serializable]
	public enum IirCaptureDeviceTechnology
	{
		Unspecified = -1,
		Undefined = 0,
		CmosCcd = 1
	}
	[Serializable]
	public enum IirImageFormat
	{
		Unspecified = 0,
		/// <summary>
		/// Codes run in even steps from 2 to 18, then consecutively from 20 to 24.
		/// </summary>
		MonoRaw = 2,
		RgbRaw = 4,
		MonoJpeg = 6,
		RgbJpeg = 8,
		MonoJpegLS = 10,
		RgbJpegLS = 12,
		MonoJpeg2000 = 14,
		RgbJpeg2000 = 16,
		MonoPng = 18,
		Pgm = 20,
		Ppm = 21,
		Png = 22,
		Jpeg2000Lossy = 23,
		Jpeg2000Lossless = 24
	}
	[Serializable]
	public enum IirImageKind
	{
		Unspecified = 0,
		Uncropped = 1,
		Vga = 2,
		Cropped = 3,
		/// <summary>
		/// CroppedAndMasked is 7, leaving 4 to 6 unnamed.
		/// </summary>
		CroppedAndMasked = 7
	}
	[Serializable]
	public enum IirImageTransformation
	{
		Undefined = 0,
		Standard = 1
	}
	[Serializable]
	public enum IirIrisBoundary
	{
		Undefined = 0,
		Processed = 1
	}
	[Serializable]
	public enum IirIrisOcclusionFilling
	{
		Zero = 0,
		Unit = 1
	}
	[Serializable]
	public enum IirIrisOcclusions
	{
		Undefined = 0,
		Processed = 1
	}
	[Serializable]
	public enum IirPreviousCompression
	{
		Undefined = 0,
		LosslessOrNone = 1,
		Lossy = 2
	}

	#endregion
}

#pragma warning restore 1591 // Missing XML comment for publicly visible type or member
