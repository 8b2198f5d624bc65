/*
 * Wraps a native face image record, reached through the object's SafeHandle, as a managed object.
 * Its properties read and write fields in the native record through NBiometrics imports and pass
 * the status codes to NResult.Check. Optional fields become nullable properties: the getter
 * receives a value plus a hasValue flag and returns null when the flag is false, and the setter
 * sends the value by reference, or IntPtr.Zero to clear it. Fields that share one native setter,
 * such as expression with its bit mask, or colour space and source type with a vendor byte, are
 * written through combined methods that the single-field setters call with default values. Pose
 * angles are available both as obsolete byte encodings, which private helpers convert to radians,
 * and as nullable degree values; the constructor builds four nested collection views, and the
 * static constructor registers native type handles with NTypeMap.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	public sealed partial class FcrFaceImage : NObject
	{
		/// <summary>
		/// A public bound equal to ushort.MaxValue, 65535. Nothing in this class checks it before
		/// calling the feature point collection.
		/// </summary>
		public const int MaxFeaturePointCount = ushort.MaxValue;
		public const uint FlagSkipFeaturePoints = 0x10000;
		/// <summary>
		/// The four collection wrappers are created once in the constructor and handed out by
		/// read-only properties, so repeated reads of a property return the same instance.
		/// </summary>
		private readonly FeaturePointCollection _featurePoints;
		private readonly QualityBlockCollection _qualityBlocks;
		private readonly CertificationIdBlockCollection _certificationIdBlocks;
		private readonly ReferenceColourDefinitionAndValueBlockCollection _referenceColourDefinitionAndValueBlocks;

		/// <summary>
		/// The TypeOf imports return native type handles. The static constructor registers some of
		/// them with NTypeMap, and the static NativeType properties read them.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageTypeTypeOf")]
		private static extern int FcrFaceImageTypeTypeOf(out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrImageDataTypeTypeOf")]
		private static extern int FcrImageDataTypeTypeOf(out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrImageColorSpaceTypeOf")]
		private static extern int FcrImageColorSpaceTypeOf(out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageTypeOf")]
		private static extern int FcrFaceImageTypeOf(out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrImageCaptureDeviceSpectralTypeOf")]
		private static extern int FcrImageCaptureDeviceSpectralTypeOf(out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrImageLossyTransformationAttemptsTypeOf")]
		private static extern int FcrImageLossyTransformationAttemptsTypeOf(out Neurotec.Interop.HNObject hValue);

		/// <summary>
		/// Version and standard are read-only here, since no setter imports are declared for them.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetVersion")]
		private static extern int FcrFaceImageGetVersion(Neurotec.Interop.HNObject hFaceImage, out NVersion value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetStandard")]
		private static extern int FcrFaceImageGetStandard(Neurotec.Interop.HNObject hFaceImage, out BdifStandard value);

		/// <summary>
		/// SetImage and ToNImage take a uint flags word, and their public overloads without flags
		/// pass 0.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImage")]
		private static extern int FcrFaceImageSetImage(Neurotec.Interop.HNObject hFaceImage, uint flags, Neurotec.Interop.HNObject hImage);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageToNImage")]
		private static extern int FcrFaceImageToNImage(Neurotec.Interop.HNObject hFaceImage, uint flags, out Neurotec.Interop.HNObject hImage);

		/// <summary>
		/// Getters for optional fields return the value plus a hasValue flag. When hasValue is
		/// false, the value is ignored and the property returns null.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCaptureDateAndTimeEx")]
		private static extern int FcrFaceImageGetCaptureDateAndTimeEx(Neurotec.Interop.HNObject hFaceImage, out BdifCaptureDateTime value, out bool hasValue);

		/// <summary>
		/// The setter entry point is imported twice: once by ref to pass a value, and once as
		/// IntPtr so that IntPtr.Zero can be sent as a null pointer to clear the field.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCaptureDateAndTimeEx")]
		private static extern int FcrFaceImageSetCaptureDateAndTimeEx(Neurotec.Interop.HNObject hFaceImage, ref BdifCaptureDateTime value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCaptureDateAndTimeEx")]
		private static extern int FcrFaceImageSetCaptureDateAndTimeEx(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCaptureDeviceVendorId")]
		private static extern int FcrFaceImageGetCaptureDeviceVendorId(Neurotec.Interop.HNObject hFaceImage, out ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCaptureDeviceVendorId")]
		private static extern int FcrFaceImageSetCaptureDeviceVendorId(Neurotec.Interop.HNObject hFaceImage, ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCaptureDeviceTypeId")]
		private static extern int FcrFaceImageGetCaptureDeviceTypeId(Neurotec.Interop.HNObject hFaceImage, out ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCaptureDeviceTypeId")]
		private static extern int FcrFaceImageSetCaptureDeviceTypeId(Neurotec.Interop.HNObject hFaceImage, ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetGender")]
		private static extern int FcrFaceImageGetGender(Neurotec.Interop.HNObject hFaceImage, out BdifGender value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetGender")]
		private static extern int FcrFaceImageSetGender(Neurotec.Interop.HNObject hFaceImage, BdifGender value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetEyeColor")]
		private static extern int FcrFaceImageGetEyeColor(Neurotec.Interop.HNObject hFaceImage, out BdifEyeColor value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetEyeColor")]
		private static extern int FcrFaceImageSetEyeColor(Neurotec.Interop.HNObject hFaceImage, BdifEyeColor value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetHairColor")]
		private static extern int FcrFaceImageGetHairColor(Neurotec.Interop.HNObject hFaceImage, out BdifHairColor value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetHairColor")]
		private static extern int FcrFaceImageSetHairColor(Neurotec.Interop.HNObject hFaceImage, BdifHairColor value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetProperties")]
		private static extern int FcrFaceImageGetProperties(Neurotec.Interop.HNObject hFaceImage, out BdifFaceProperties value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetProperties")]
		private static extern int FcrFaceImageSetProperties(Neurotec.Interop.HNObject hFaceImage, BdifFaceProperties value);

		/// <summary>
		/// Expression, its bit mask and the vendor expression are read by separate imports but
		/// written together through SetExpressionEx.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetExpression")]
		private static extern int FcrFaceImageGetExpression(Neurotec.Interop.HNObject hFaceImage, out BdifFaceExpression value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetExpressionBitMask")]
		private static extern int FcrFaceImageGetExpressionBitMask(Neurotec.Interop.HNObject hFaceImage, out BdifFaceExpressionBitMask value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetVendorExpression")]
		private static extern int FcrFaceImageGetVendorExpression(Neurotec.Interop.HNObject hFaceImage, out ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetExpressionEx")]
		private static extern int FcrFaceImageSetExpressionEx(Neurotec.Interop.HNObject hFaceImage, BdifFaceExpression value, BdifFaceExpressionBitMask valueBitMask, ushort vendorValue);

		/// <summary>
		/// The per-axis raw byte imports back the obsolete byte and radian properties. The combined
		/// GetPoseAngle and SetPoseAngle imports move all three axes in one call.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleYaw")]
		private static extern int FcrFaceImageGetPoseAngleYaw(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleYaw")]
		private static extern int FcrFaceImageSetPoseAngleYaw(Neurotec.Interop.HNObject hFaceImage, byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAnglePitch")]
		private static extern int FcrFaceImageGetPoseAnglePitch(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAnglePitch")]
		private static extern int FcrFaceImageSetPoseAnglePitch(Neurotec.Interop.HNObject hFaceImage, byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleRoll")]
		private static extern int FcrFaceImageGetPoseAngleRoll(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleRoll")]
		private static extern int FcrFaceImageSetPoseAngleRoll(Neurotec.Interop.HNObject hFaceImage, byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngle")]
		private static extern int FcrFaceImageGetPoseAngle(Neurotec.Interop.HNObject hFaceImage, out byte yaw, out byte pitch, out byte roll);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngle")]
		private static extern int FcrFaceImageSetPoseAngle(Neurotec.Interop.HNObject hFaceImage, byte yaw, byte pitch, byte roll);

		/// <summary>
		/// Uncertainty has a raw getter per axis but only a combined setter, so the obsolete
		/// per-axis uncertainty properties are read-only.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertaintyYaw")]
		private static extern int FcrFaceImageGetPoseAngleUncertaintyYaw(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertaintyPitch")]
		private static extern int FcrFaceImageGetPoseAngleUncertaintyPitch(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertaintyRoll")]
		private static extern int FcrFaceImageGetPoseAngleUncertaintyRoll(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertainty")]
		private static extern int FcrFaceImageGetPoseAngleUncertainty(Neurotec.Interop.HNObject hFaceImage, out byte yaw, out byte pitch, out byte roll);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleUncertainty")]
		private static extern int FcrFaceImageSetPoseAngleUncertainty(Neurotec.Interop.HNObject hFaceImage, byte yaw, byte pitch, byte roll);

		/// <summary>
		/// The degree getters report a signed short plus hasValue, and the matching setters take
		/// the value and its uncertainty together.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleYawDegrees")]
		private static extern int FcrFaceImageGetPoseAngleYawDegrees(Neurotec.Interop.HNObject hFaceImage, out short value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertaintyYawDegrees")]
		private static extern int FcrFaceImageGetPoseAngleUncertaintyYawDegrees(Neurotec.Interop.HNObject hFaceImage, out short value, out bool hasValue);

		/// <summary>
		/// Three declarations of one entry point let the caller pass both pointers, the value alone
		/// with a null uncertainty, or two null pointers. The SetPoseAngle...Degrees methods choose
		/// among them.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleYawDegrees")]
		private static extern int FcrFaceImageSetPoseAngleYawDegrees(Neurotec.Interop.HNObject hFaceImage, ref short value, ref short valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleYawDegrees")]
		private static extern int FcrFaceImageSetPoseAngleYawDegrees(Neurotec.Interop.HNObject hFaceImage, ref short value, IntPtr valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleYawDegrees")]
		private static extern int FcrFaceImageSetPoseAngleYawDegrees(Neurotec.Interop.HNObject hFaceImage, IntPtr value, IntPtr valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAnglePitchDegrees")]
		private static extern int FcrFaceImageGetPoseAnglePitchDegrees(Neurotec.Interop.HNObject hFaceImage, out short value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertaintyPitchDegrees")]
		private static extern int FcrFaceImageGetPoseAngleUncertaintyPitchDegrees(Neurotec.Interop.HNObject hFaceImage, out short value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAnglePitchDegrees")]
		private static extern int FcrFaceImageSetPoseAnglePitchDegrees(Neurotec.Interop.HNObject hFaceImage, ref short value, ref short valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAnglePitchDegrees")]
		private static extern int FcrFaceImageSetPoseAnglePitchDegrees(Neurotec.Interop.HNObject hFaceImage, ref short value, IntPtr valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAnglePitchDegrees")]
		private static extern int FcrFaceImageSetPoseAnglePitchDegrees(Neurotec.Interop.HNObject hFaceImage, IntPtr value, IntPtr valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleRollDegrees")]
		private static extern int FcrFaceImageGetPoseAngleRollDegrees(Neurotec.Interop.HNObject hFaceImage, out short value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPoseAngleUncertaintyRollDegrees")]
		private static extern int FcrFaceImageGetPoseAngleUncertaintyRollDegrees(Neurotec.Interop.HNObject hFaceImage, out short value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleRollDegrees")]
		private static extern int FcrFaceImageSetPoseAngleRollDegrees(Neurotec.Interop.HNObject hFaceImage, ref short value, ref short valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleRollDegrees")]
		private static extern int FcrFaceImageSetPoseAngleRollDegrees(Neurotec.Interop.HNObject hFaceImage, ref short value, IntPtr valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPoseAngleRollDegrees")]
		private static extern int FcrFaceImageSetPoseAngleRollDegrees(Neurotec.Interop.HNObject hFaceImage, IntPtr value, IntPtr valueUncertainty);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetFaceImageType")]
		private static extern int FcrFaceImageGetFaceImageType(Neurotec.Interop.HNObject hFaceImage, out FcrFaceImageType value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetFaceImageType")]
		private static extern int FcrFaceImageSetFaceImageType(Neurotec.Interop.HNObject hFaceImage, FcrFaceImageType value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageDataType")]
		private static extern int FcrFaceImageGetImageDataType(Neurotec.Interop.HNObject hFaceImage, out FcrImageDataType value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageDataType")]
		private static extern int FcrFaceImageSetImageDataType(Neurotec.Interop.HNObject hFaceImage, FcrImageDataType value);

		/// <summary>
		/// Width and height follow the nullable pattern: a getter with hasValue, and a setter that
		/// takes a pointer or null.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetWidthEx")]
		private static extern int FcrFaceImageGetWidthEx(Neurotec.Interop.HNObject hFaceImage, out ushort value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetWidthEx")]
		private static extern int FcrFaceImageSetWidthEx(Neurotec.Interop.HNObject hFaceImage, ref ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetWidthEx")]
		private static extern int FcrFaceImageSetWidthEx(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetHeightEx")]
		private static extern int FcrFaceImageGetHeightEx(Neurotec.Interop.HNObject hFaceImage, out ushort value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetHeightEx")]
		private static extern int FcrFaceImageSetHeightEx(Neurotec.Interop.HNObject hFaceImage, ref ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetHeightEx")]
		private static extern int FcrFaceImageSetHeightEx(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetSpatialSamplingRateLevel")]
		private static extern int FcrFaceImageGetSpatialSamplingRateLevel(Neurotec.Interop.HNObject hFaceImage, out BdifFaceSpatialSamplingRateLevel value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetSpatialSamplingRateLevel")]
		private static extern int FcrFaceImageSetSpatialSamplingRateLevel(Neurotec.Interop.HNObject hFaceImage, BdifFaceSpatialSamplingRateLevel value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPostAcquisitionProcessing")]
		private static extern int FcrFaceImageGetPostAcquisitionProcessing(Neurotec.Interop.HNObject hFaceImage, out BdifFacePostAcquisitionProcessing value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPostAcquisitionProcessing")]
		private static extern int FcrFaceImageSetPostAcquisitionProcessing(Neurotec.Interop.HNObject hFaceImage, BdifFacePostAcquisitionProcessing value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCrossReference")]
		private static extern int FcrFaceImageGetCrossReference(Neurotec.Interop.HNObject hFaceImage, out ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCrossReference")]
		private static extern int FcrFaceImageSetCrossReference(Neurotec.Interop.HNObject hFaceImage, ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetDerivedFrom")]
		private static extern int FcrFaceImageGetDerivedFrom(Neurotec.Interop.HNObject hFaceImage, out uint value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetDerivedFrom")]
		private static extern int FcrFaceImageSetDerivedFrom(Neurotec.Interop.HNObject hFaceImage, ref uint value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetDerivedFrom")]
		private static extern int FcrFaceImageSetDerivedFrom(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		/// <summary>
		/// Colour space and source type each have a standard enum value and a vendor byte. These
		/// are read by separate getters and written in one call.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageColorSpace")]
		private static extern int FcrFaceImageGetImageColorSpace(Neurotec.Interop.HNObject hFaceImage, out FcrImageColorSpace value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetVendorImageColorSpace")]
		private static extern int FcrFaceImageGetVendorImageColorSpace(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageColorSpace")]
		private static extern int FcrFaceImageSetImageColorSpace(Neurotec.Interop.HNObject hFaceImage, FcrImageColorSpace value, byte vendorValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetSourceType")]
		private static extern int FcrFaceImageGetSourceType(Neurotec.Interop.HNObject hFaceImage, out BdifImageSourceType value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetVendorSourceType")]
		private static extern int FcrFaceImageGetVendorSourceType(Neurotec.Interop.HNObject hFaceImage, out byte value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetSourceType")]
		private static extern int FcrFaceImageSetSourceType(Neurotec.Interop.HNObject hFaceImage, BdifImageSourceType value, byte vendorValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetDeviceType")]
		private static extern int FcrFaceImageGetDeviceType(Neurotec.Interop.HNObject hFaceImage, out ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetDeviceType")]
		private static extern int FcrFaceImageSetDeviceType(Neurotec.Interop.HNObject hFaceImage, ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetQuality")]
		private static extern int FcrFaceImageGetQuality(Neurotec.Interop.HNObject hFaceImage, out ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetQuality")]
		private static extern int FcrFaceImageSetQuality(Neurotec.Interop.HNObject hFaceImage, ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetSessionId")]
		private static extern int FcrFaceImageGetSessionId(Neurotec.Interop.HNObject hFaceImage, out uint value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetSessionId")]
		private static extern int FcrFaceImageSetSessionId(Neurotec.Interop.HNObject hFaceImage, ref uint value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetSessionId")]
		private static extern int FcrFaceImageSetSessionId(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCameraToSubjectDistance")]
		private static extern int FcrFaceImageGetCameraToSubjectDistance(Neurotec.Interop.HNObject hFaceImage, out ushort value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCameraToSubjectDistance")]
		private static extern int FcrFaceImageSetCameraToSubjectDistance(Neurotec.Interop.HNObject hFaceImage, ref ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCameraToSubjectDistance")]
		private static extern int FcrFaceImageSetCameraToSubjectDistance(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetLossyTransformationAttempts")]
		private static extern int FcrFaceImageGetLossyTransformationAttempts(Neurotec.Interop.HNObject hFaceImage, out FcrImageLossyTransformationAttempts value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetLossyTransformationAttempts")]
		private static extern int FcrFaceImageSetLossyTransformationAttempts(Neurotec.Interop.HNObject hFaceImage, FcrImageLossyTransformationAttempts value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetSensorDiagonal")]
		private static extern int FcrFaceImageGetSensorDiagonal(Neurotec.Interop.HNObject hFaceImage, out ushort value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetSensorDiagonal")]
		private static extern int FcrFaceImageSetSensorDiagonal(Neurotec.Interop.HNObject hFaceImage, ref ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetSensorDiagonal")]
		private static extern int FcrFaceImageSetSensorDiagonal(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetLensFocalLength")]
		private static extern int FcrFaceImageGetLensFocalLength(Neurotec.Interop.HNObject hFaceImage, out ushort value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetLensFocalLength")]
		private static extern int FcrFaceImageSetLensFocalLength(Neurotec.Interop.HNObject hFaceImage, ref ushort value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetLensFocalLength")]
		private static extern int FcrFaceImageSetLensFocalLength(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetCaptureDeviceSpectral")]
		private static extern int FcrFaceImageGetCaptureDeviceSpectral(Neurotec.Interop.HNObject hFaceImage, out FcrImageCaptureDeviceSpectral value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetCaptureDeviceSpectral")]
		private static extern int FcrFaceImageSetCaptureDeviceSpectral(Neurotec.Interop.HNObject hFaceImage, FcrImageCaptureDeviceSpectral value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageHeadWidth")]
		private static extern int FcrFaceImageGetImageHeadWidth(Neurotec.Interop.HNObject hFaceImage, out uint value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageHeadWidth")]
		private static extern int FcrFaceImageSetImageHeadWidth(Neurotec.Interop.HNObject hFaceImage, ref uint value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageHeadWidth")]
		private static extern int FcrFaceImageSetImageHeadWidth(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageInterEyeDistance")]
		private static extern int FcrFaceImageGetImageInterEyeDistance(Neurotec.Interop.HNObject hFaceImage, out uint value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageInterEyeDistance")]
		private static extern int FcrFaceImageSetImageInterEyeDistance(Neurotec.Interop.HNObject hFaceImage, ref uint value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageInterEyeDistance")]
		private static extern int FcrFaceImageSetImageInterEyeDistance(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageEyeToMouthDistance")]
		private static extern int FcrFaceImageGetImageEyeToMouthDistance(Neurotec.Interop.HNObject hFaceImage, out uint value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageEyeToMouthDistance")]
		private static extern int FcrFaceImageSetImageEyeToMouthDistance(Neurotec.Interop.HNObject hFaceImage, ref uint value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageEyeToMouthDistance")]
		private static extern int FcrFaceImageSetImageEyeToMouthDistance(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageHeadLength")]
		private static extern int FcrFaceImageGetImageHeadLength(Neurotec.Interop.HNObject hFaceImage, out uint value, out bool hasValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageHeadLength")]
		private static extern int FcrFaceImageSetImageHeadLength(Neurotec.Interop.HNObject hFaceImage, ref uint value);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageHeadLength")]
		private static extern int FcrFaceImageSetImageHeadLength(Neurotec.Interop.HNObject hFaceImage, IntPtr value);

		/// <summary>
		/// The ...N imports exchange native object handles for the buffers, and the PAD data block
		/// imports do the same for that object. The properties wrap them with GetObject and
		/// SetObject.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetImageDataN")]
		private static extern int FcrFaceImageGetImageDataN(Neurotec.Interop.HNObject hFaceImage, out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetImageDataN")]
		private static extern int FcrFaceImageSetImageDataN(Neurotec.Interop.HNObject hFaceImage, Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetPADDataBlock")]
		private static extern int FcrFaceImageGetPADDataBlock(Neurotec.Interop.HNObject hFaceImage, out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetPADDataBlock")]
		private static extern int FcrFaceImageSetPADDataBlock(Neurotec.Interop.HNObject hFaceImage, Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageGetReferenceColourSchemaN")]
		private static extern int FcrFaceImageGetReferenceColourSchemaN(Neurotec.Interop.HNObject hRecord, out Neurotec.Interop.HNObject hValue);

		[System.Runtime.InteropServices.DllImportAttribute("NBiometrics", EntryPoint = "FcrFaceImageSetReferenceColourSchemaN")]
		private static extern int FcrFaceImageSetReferenceColourSchemaN(Neurotec.Interop.HNObject hRecord, Neurotec.Interop.HNObject hValue);

		/// <summary>
		/// Decodes the legacy pose byte into radians at 2 degrees per step. A raw 0, or anything
		/// above 181, means unset and returns NaN; raw 1..91 maps to 0..180 degrees, and raw
		/// 92..181 maps to -178..0 degrees. For example, raw 46 gives 45*PI/90 = PI/2, and raw 136
		/// gives (136-181)*PI/90 = -PI/2.
		/// </summary>
		private static double PoseAngleToDouble(byte value)
		{
			const double SCALE = Math.PI / 90;
			if (value == 0 || value > 181)
			{
				return double.NaN;
			}
			return ((value <= 91) ? (value - 1) : (value - 181)) * SCALE;
		}

		/// <summary>
		/// The inverse of PoseAngleToDouble. NaN becomes 0, meaning unset; any other angle is
		/// wrapped into [0, 2*PI), rounded to whole 2-degree steps 0..180, folded with % 180, and
		/// shifted up by 1. For example, -PI/2 wraps to 3*PI/2, which times 90/PI is 135, giving
		/// byte 136; that decodes back to -PI/2. Results fall in 1..180.
		/// </summary>
		private static byte PoseAngleFromDouble(double value)
		{
			const double SCALE = 90 / Math.PI;
			const double PI_X2 = Math.PI * 2;
			if (double.IsNaN(value))
			{
				return 0;
			}
			// Subtracts whole turns, so -PI/2 becomes 3*PI/2 and 5*PI/2 becomes PI/2.
			value -= Math.Floor(value / PI_X2) * PI_X2;
			value = Math.Round(value * SCALE);
			// The % 180 folds a rounded 180, an angle just short of a full turn, back to 0 before
			// the +1 offset, giving byte 1.
			return (byte)((value % 180) + 1);
		}

		/// <summary>
		/// Uncertainty uses 1 degree per step and has no sign. Raw 1..181 maps to 0..PI radians,
		/// and 0 or anything above 181 gives NaN; for example, raw 46 gives 45*PI/180 = PI/4.
		/// </summary>
		private static double PoseAngleUncertaintyToDouble(byte value)
		{
			const double SCALE = Math.PI / 180;
			if (value == 0 || value > 181)
			{
				return double.NaN;
			}
			return (value - 1) * SCALE;
		}

		/// <summary>
		/// Inputs that are negative, above PI or NaN encode as 0, meaning unset. Otherwise the
		/// value is rounded to whole degrees and 1 is added, so PI/4 gives 46 and PI gives 181.
		/// </summary>
		private static byte PoseAngleUncertaintyFromDouble(double value)
		{
			const double SCALE = 180 / Math.PI;
			return (value < 0 || value > Math.PI || double.IsNaN(value)) ? (byte)0 : (byte)((int)Math.Round(value * SCALE) + 1);
		}

		/// <summary>
		/// Registers native type getters with NTypeMap. Only the face image entry also gets a
		/// factory, which wraps a handle in a new FcrFaceImage, listed together with FCRecord,
		/// BdifTypes and NImage.
		/// </summary>
		static FcrFaceImage()
		{
			NTypeMap.Add((GetObjectPlain)FcrFaceImageTypeTypeOf, typeof(FcrFaceImageType));
			NTypeMap.Add((GetObjectPlain)FcrImageDataTypeTypeOf, typeof(FcrImageDataType));
			NTypeMap.Add((GetObjectPlain)FcrImageColorSpaceTypeOf, typeof(FcrImageColorSpace));
			NTypeMap.Add((GetObjectPlain)FcrFaceImageTypeOf, typeof(FcrFaceImage), (FromHandlePlain)(h => new FcrFaceImage(h)), typeof(FCRecord), typeof(BdifTypes), typeof(Neurotec.Images.NImage));
		}

		/// <summary>
		/// Each static native type property reads its type handle through GetObject, using the same
		/// TypeOf import that is declared above.
		/// </summary>
		public static NType FcrFaceImageTypeNativeType
		{
			get
			{
				return GetObject<NType>((GetObjectPlain)FcrFaceImageTypeTypeOf, true);
			}
		}

		public static NType FcrImageDataTypeNativeType
		{
			get
			{
				return GetObject<NType>((GetObjectPlain)FcrImageDataTypeTypeOf, true);
			}
		}

		public static NType FcrImageColorSpaceNativeType
		{
			get
			{
				return GetObject<NType>((GetObjectPlain)FcrImageColorSpaceTypeOf, true);
			}
		}

		public static NType NativeType
		{
			get
			{
				return GetObject<NType>((GetObjectPlain)FcrFaceImageTypeOf, true);
			}
		}

		/// <summary>
		/// Private; the factory registered in the static constructor calls it with a native handle.
		/// It builds the four collection views bound to this object, so the readonly collection
		/// fields are set once construction finishes.
		/// </summary>
		private FcrFaceImage(Neurotec.Interop.HNObject handle)
			: base(handle)
		{
			_featurePoints = new FeaturePointCollection(this);
			_qualityBlocks = new QualityBlockCollection(this);
			_certificationIdBlocks = new CertificationIdBlockCollection(this);
			_referenceColourDefinitionAndValueBlocks = new ReferenceColourDefinitionAndValueBlockCollection(this);
		}

		public Neurotec.Images.NImage ToNImage()
		{
			return ToNImage(0);
		}

		/// <summary>
		/// If wrapping the returned handle fails, the handle is disposed before the exception is
		/// rethrown, so it is not left open. On success the handle goes into the returned NImage.
		/// </summary>
		public Neurotec.Images.NImage ToNImage(uint flags)
		{
			Neurotec.Interop.HNObject value;
			NResult.Check(FcrFaceImageToNImage(SafeHandle, flags, out value));
			try
			{
				return FromHandle<Neurotec.Images.NImage>(value);
			}
			catch
			{
				value.Dispose();
				throw;
			}
		}

		public void SetImage(Neurotec.Images.NImage image)
		{
			SetImage(image, 0);
		}

		/// <summary>
		/// image.SafeHandle is read directly, so a null image throws NullReferenceException before
		/// any native call is made.
		/// </summary>
		public void SetImage(Neurotec.Images.NImage image, uint flags)
		{
			NResult.Check(FcrFaceImageSetImage(base.SafeHandle, flags, image.SafeHandle));
		}

		/// <summary>
		/// Writes the expression, bit mask and vendor value in one native call. The Expression and
		/// ExpressionBitMask setters call this with the other parts set to Unspecified and 0.
		/// </summary>
		public void SetExpression(BdifFaceExpression value, BdifFaceExpressionBitMask valueBitMask, ushort vendorValue)
		{
			NResult.Check(FcrFaceImageSetExpressionEx(base.SafeHandle, value, valueBitMask, vendorValue));
		}

		/// <summary>
		/// Reads all three raw bytes in one call and decodes each one to radians, so an unset axis
		/// comes back as NaN.
		/// </summary>
		[Obsolete("Use appropriate property to get angle - yaw, pitch, roll - value in degrees instead.")]
		public void GetPoseAngle(out double yaw, out double pitch, out double roll)
		{
			byte yawRaw;
			byte pitchRaw;
			byte rollRaw;
			GetPoseAngleRaw(out yawRaw, out pitchRaw, out rollRaw);
			yaw = PoseAngleToDouble(yawRaw);
			pitch = PoseAngleToDouble(pitchRaw);
			roll = PoseAngleToDouble(rollRaw);
		}

		/// <summary>
		/// Encodes each radian value on its own. NaN leaves that axis unset as byte 0, and other
		/// angles wrap by full turns; for example, 3*PI/2 is stored as byte 136, the same as -PI/2.
		/// </summary>
		[Obsolete("Use SetPoseAngleYawDegrees / SetPoseAnglePitchDegrees / SetPoseAngleRollDegrees instead.")]
		public void SetPoseAngle(double yaw, double pitch, double roll)
		{
			SetPoseAngleRaw(PoseAngleFromDouble(yaw), PoseAngleFromDouble(pitch), PoseAngleFromDouble(roll));
		}

		[Obsolete("Use appropriate property to get angle - yaw, pitch, roll - value in degrees instead.")]
		public void GetPoseAngleRaw(out byte yaw, out byte pitch, out byte roll)
		{
			NResult.Check(FcrFaceImageGetPoseAngle(base.SafeHandle, out yaw, out pitch, out roll));
		}

		[Obsolete("Use SetPoseAngleYawDegrees / SetPoseAnglePitchDegrees / SetPoseAngleRollDegrees instead.")]
		public void SetPoseAngleRaw(byte yaw, byte pitch, byte roll)
		{
			NResult.Check(FcrFaceImageSetPoseAngle(base.SafeHandle, yaw, pitch, roll));
		}

		/// <summary>
		/// Works like GetPoseAngle but uses the one-degree uncertainty decoding, so raw 1..181
		/// gives 0..PI.
		/// </summary>
		[Obsolete("Use appropriate property to get angle - yaw, pitch, roll - uncertainty value in degrees instead.")]
		public void GetPoseAngleUncertainty(out double yaw, out double pitch, out double roll)
		{
			byte yawRaw;
			byte pitchRaw;
			byte rollRaw;
			GetPoseAngleUncertaintyRaw(out yawRaw, out pitchRaw, out rollRaw);
			yaw = PoseAngleUncertaintyToDouble(yawRaw);
			pitch = PoseAngleUncertaintyToDouble(pitchRaw);
			roll = PoseAngleUncertaintyToDouble(rollRaw);
		}

		/// <summary>
		/// Out-of-range uncertainties (below 0, above PI, or NaN) become 0 for that axis instead of
		/// throwing.
		/// </summary>
		[Obsolete("Use SetPoseAngleYawDegrees / SetPoseAnglePitchDegrees / SetPoseAngleRollDegrees instead.")]
		public void SetPoseAngleUncertainty(double yaw, double pitch, double roll)
		{
			SetPoseAngleUncertaintyRaw(PoseAngleUncertaintyFromDouble(yaw), PoseAngleUncertaintyFromDouble(pitch), PoseAngleUncertaintyFromDouble(roll));
		}

		[Obsolete("Use appropriate property to get angle - yaw, pitch, roll - uncertainty value in degrees instead.")]
		public void GetPoseAngleUncertaintyRaw(out byte yaw, out byte pitch, out byte roll)
		{
			NResult.Check(FcrFaceImageGetPoseAngleUncertainty(base.SafeHandle, out yaw, out pitch, out roll));
		}

		[Obsolete("Use SetPoseAngleYawDegrees / SetPoseAnglePitchDegrees / SetPoseAngleRollDegrees instead.")]
		public void SetPoseAngleUncertaintyRaw(byte yaw, byte pitch, byte roll)
		{
			NResult.Check(FcrFaceImageSetPoseAngleUncertainty(base.SafeHandle, yaw, pitch, roll));
		}

		/// <summary>
		/// Maps the two nullables onto one of three native overloads: both values by reference, the
		/// value with a null uncertainty pointer, or both null to clear. A null angle with a
		/// non-null uncertainty is rejected before any native call; for example, (null, 5) throws
		/// ArgumentException, while (10, null) stores 10 with no uncertainty.
		/// </summary>
		public void SetPoseAngleYawDegrees(short? value, short? valueUncertainty)
		{
			if (!value.HasValue && valueUncertainty.HasValue)
			{
				throw new ArgumentException("Yaw angle uncertainty can be set only when yaw angle is not null");
			}
			if (value.HasValue)
			{
				// Copied to a local because a ref argument needs a variable, not the Value of a
				// nullable.
				var l_value = value.Value;
				if (valueUncertainty.HasValue)
				{
					var l_valueUncertainty = valueUncertainty.Value;
					NResult.Check(FcrFaceImageSetPoseAngleYawDegrees(base.SafeHandle, ref l_value, ref l_valueUncertainty));
				}
				else
				{
					NResult.Check(FcrFaceImageSetPoseAngleYawDegrees(base.SafeHandle, ref l_value, IntPtr.Zero));
				}
			}
			else
			{
				NResult.Check(FcrFaceImageSetPoseAngleYawDegrees(base.SafeHandle, IntPtr.Zero, IntPtr.Zero));
			}
		}

		/// <summary>
		/// Applies the same three-way mapping and argument check as SetPoseAngleYawDegrees, for
		/// pitch.
		/// </summary>
		public void SetPoseAnglePitchDegrees(short? value, short? valueUncertainty)
		{
			if (!value.HasValue && valueUncertainty.HasValue)
			{
				throw new ArgumentException("Pitch angle uncertainty can be set only when pitch angle is not null");
			}
			if (value.HasValue)
			{
				var l_value = value.Value;
				if (valueUncertainty.HasValue)
				{
					var l_valueUncertainty = valueUncertainty.Value;
					NResult.Check(FcrFaceImageSetPoseAnglePitchDegrees(base.SafeHandle, ref l_value, ref l_valueUncertainty));
				}
				else
				{
					NResult.Check(FcrFaceImageSetPoseAnglePitchDegrees(base.SafeHandle, ref l_value, IntPtr.Zero));
				}
			}
			else
			{
				NResult.Check(FcrFaceImageSetPoseAnglePitchDegrees(base.SafeHandle, IntPtr.Zero, IntPtr.Zero));
			}
		}

		/// <summary>
		/// The roll counterpart of SetPoseAngleYawDegrees; (null, null) sends two null pointers.
		/// </summary>
		public void SetPoseAngleRollDegrees(short? value, short? valueUncertainty)
		{
			if (!value.HasValue && valueUncertainty.HasValue)
			{
				throw new ArgumentException("Roll angle uncertainty can be set only when roll angle is not null");
			}
			if (value.HasValue)
			{
				var l_value = value.Value;
				if (valueUncertainty.HasValue)
				{
					var l_valueUncertainty = valueUncertainty.Value;
					NResult.Check(FcrFaceImageSetPoseAngleRollDegrees(base.SafeHandle, ref l_value, ref l_valueUncertainty));
				}
				else
				{
					NResult.Check(FcrFaceImageSetPoseAngleRollDegrees(base.SafeHandle, ref l_value, IntPtr.Zero));
				}
			}
			else
			{
				NResult.Check(FcrFaceImageSetPoseAngleRollDegrees(base.SafeHandle, IntPtr.Zero, IntPtr.Zero));
			}
		}

		/// <summary>
		/// Sets the colour space and its vendor byte together. The ImageColorSpace and
		/// VendorImageColorSpace setters both go through here.
		/// </summary>
		public void SetImageColorSpace(FcrImageColorSpace value, byte vendorValue)
		{
			NResult.Check(FcrFaceImageSetImageColorSpace(base.SafeHandle, value, vendorValue));
		}

		/// <summary>
		/// The source type counterpart: SourceType passes vendor value 0, and VendorSourceType
		/// forces BdifImageSourceType.Vendor.
		/// </summary>
		public void SetSourceType(BdifImageSourceType value, byte vendorValue)
		{
			NResult.Check(FcrFaceImageSetSourceType(base.SafeHandle, value, vendorValue));
		}

		#region Public Properties

		/// <summary>
		/// Casts the base owner to FCRecord. An owner of another type makes the cast throw
		/// InvalidCastException, and a null owner gives null.
		/// </summary>
		public FCRecord Owner
		{
			get
			{
				return (FCRecord)base.Owner;
			}
		}

		public BdifStandard Standard
		{
			get
			{
				BdifStandard val;
				NResult.Check(FcrFaceImageGetStandard(SafeHandle, out val));
				return val;
			}
		}

		public NVersion Version
		{
			get
			{
				NVersion val;
				NResult.Check(FcrFaceImageGetVersion(SafeHandle, out val));
				return val;
			}
		}

		/// <summary>
		/// Null means no capture time is stored. Setting null passes a null pointer; any other
		/// value is copied to a local and passed by reference.
		/// </summary>
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public BdifCaptureDateTime? CaptureDateAndTime
		{
			get
			{
				BdifCaptureDateTime value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetCaptureDateAndTimeEx(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					BdifCaptureDateTime l_value = (BdifCaptureDateTime)value;
					NResult.Check(FcrFaceImageSetCaptureDateAndTimeEx(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetCaptureDateAndTimeEx(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public ushort CaptureDeviceVendorId
		{
			get
			{
				ushort val;
				NResult.Check(FcrFaceImageGetCaptureDeviceVendorId(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetCaptureDeviceVendorId(SafeHandle, value));
			}
		}

		public ushort CaptureDeviceTypeId
		{
			get
			{
				ushort val;
				NResult.Check(FcrFaceImageGetCaptureDeviceTypeId(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetCaptureDeviceTypeId(SafeHandle, value));
			}
		}

		public BdifGender Gender
		{
			get
			{
				BdifGender val;
				NResult.Check(FcrFaceImageGetGender(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetGender(SafeHandle, value));
			}
		}

		public BdifEyeColor EyeColor
		{
			get
			{
				BdifEyeColor val;
				NResult.Check(FcrFaceImageGetEyeColor(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetEyeColor(SafeHandle, value));
			}
		}

		public BdifHairColor HairColor
		{
			get
			{
				BdifHairColor val;
				NResult.Check(FcrFaceImageGetHairColor(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetHairColor(SafeHandle, value));
			}
		}

		public BdifFaceProperties Properties
		{
			get
			{
				BdifFaceProperties val;
				NResult.Check(FcrFaceImageGetProperties(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetProperties(SafeHandle, value));
			}
		}

		/// <summary>
		/// Writing Expression also sends BdifFaceExpressionBitMask.Unspecified and vendor value 0.
		/// Use SetExpression to write a bit mask or vendor value alongside it.
		/// </summary>
		public BdifFaceExpression Expression
		{
			get
			{
				BdifFaceExpression val;
				NResult.Check(FcrFaceImageGetExpression(SafeHandle, out val));
				return val;
			}
			set
			{
				SetExpression(value, BdifFaceExpressionBitMask.Unspecified, 0);
			}
		}

		/// <summary>
		/// Writing the bit mask sends BdifFaceExpression.Unspecified for the expression and 0 for
		/// the vendor value.
		/// </summary>
		public BdifFaceExpressionBitMask ExpressionBitMask
		{
			get
			{
				BdifFaceExpressionBitMask val;
				NResult.Check(FcrFaceImageGetExpressionBitMask(SafeHandle, out val));
				return val;
			}
			set
			{
				SetExpression(BdifFaceExpression.Unspecified, value, 0);
			}
		}

		/// <summary>
		/// Read-only; a vendor expression can only be written through SetExpression.
		/// </summary>
		public ushort VendorExpression
		{
			get
			{
				ushort val;
				NResult.Check(FcrFaceImageGetVendorExpression(SafeHandle, out val));
				return val;
			}
		}

		/// <summary>
		/// A radian view over PoseAngleYawRaw with 2-degree steps. It returns NaN when unset, and
		/// setting NaN stores 0.
		/// </summary>
		[Obsolete("PoseAngleYaw is deprecated, use PoseAngleYawDegrees instead.")]
		public double PoseAngleYaw
		{
			get
			{
				return PoseAngleToDouble(PoseAngleYawRaw);
			}
			set
			{
				PoseAngleYawRaw = PoseAngleFromDouble(value);
			}
		}

		/// <summary>
		/// The byte as stored natively, where 0 reads as unset through the decoding helpers.
		/// </summary>
		[Obsolete("PoseAngleYawRaw is deprecated, use PoseAngleYawDegrees instead.")]
		public byte PoseAngleYawRaw
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetPoseAngleYaw(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetPoseAngleYaw(SafeHandle, value));
			}
		}

		/// <summary>
		/// The pitch radian wrapper. Reads and writes go through the raw byte, so precision is 2
		/// degrees; for example, 0.3 rad becomes step 9, byte 10, which reads back as 0.314 rad.
		/// </summary>
		[Obsolete("PoseAnglePitch is deprecated, use PoseAnglePitchDegrees instead.")]
		public double PoseAnglePitch
		{
			get
			{
				return PoseAngleToDouble(PoseAnglePitchRaw);
			}
			set
			{
				PoseAnglePitchRaw = PoseAngleFromDouble(value);
			}
		}

		[Obsolete("PoseAnglePitchRaw is deprecated, use PoseAnglePitchDegrees instead.")]
		public byte PoseAnglePitchRaw
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetPoseAnglePitch(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetPoseAnglePitch(SafeHandle, value));
			}
		}

		/// <summary>
		/// The roll radian wrapper. A value such as 2*PI+0.1 wraps to 0.1, which becomes step 3,
		/// byte 4.
		/// </summary>
		[Obsolete("PoseAngleRoll is deprecated, use PoseAngleRollDegrees instead.")]
		public double PoseAngleRoll
		{
			get
			{
				return PoseAngleToDouble(PoseAngleRollRaw);
			}
			set
			{
				PoseAngleRollRaw = PoseAngleFromDouble(value);
			}
		}

		[Obsolete("PoseAngleRollRaw is deprecated, use PoseAngleRollDegrees instead.")]
		public byte PoseAngleRollRaw
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetPoseAngleRoll(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetPoseAngleRoll(SafeHandle, value));
			}
		}

		/// <summary>
		/// A read-only radian view of the yaw uncertainty byte at 1 degree per step.
		/// SetPoseAngleUncertainty writes uncertainties.
		/// </summary>
		[Obsolete("PoseAngleUncertaintyYaw is deprecated, use PoseAngleUncertaintyYawDegrees instead.")]
		public double PoseAngleUncertaintyYaw
		{
			get
			{
				return PoseAngleUncertaintyToDouble(PoseAngleUncertaintyYawRaw);
			}
		}

		[Obsolete("PoseAngleUncertaintyYawRaw is deprecated, use PoseAngleUncertaintyYawDegrees instead.")]
		public byte PoseAngleUncertaintyYawRaw
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetPoseAngleUncertaintyYaw(SafeHandle, out val));
				return val;
			}
		}

		[Obsolete("PoseAngleUncertaintyPitch is deprecated, use PoseAngleUncertaintyPitchDegrees instead.")]
		public double PoseAngleUncertaintyPitch
		{
			get
			{
				return PoseAngleUncertaintyToDouble(PoseAngleUncertaintyPitchRaw);
			}
		}

		[Obsolete("PoseAngleUncertaintyPitchRaw is deprecated, use PoseAngleUncertaintyPitchDegrees instead.")]
		public byte PoseAngleUncertaintyPitchRaw
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetPoseAngleUncertaintyPitch(SafeHandle, out val));
				return val;
			}
		}

		[Obsolete("PoseAngleUncertaintyRoll is deprecated, use PoseAngleUncertaintyRollDegrees instead.")]
		public double PoseAngleUncertaintyRoll
		{
			get
			{
				return PoseAngleUncertaintyToDouble(PoseAngleUncertaintyRollRaw);
			}
		}

		[Obsolete("PoseAngleUncertaintyRollRaw is deprecated, use PoseAngleUncertaintyRollDegrees instead.")]
		public byte PoseAngleUncertaintyRollRaw
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetPoseAngleUncertaintyRoll(SafeHandle, out val));
				return val;
			}
		}

		/// <summary>
		/// Yaw in degrees, or null when the record holds no yaw. It is written only through
		/// SetPoseAngleYawDegrees, together with its uncertainty.
		/// </summary>
		public short? PoseAngleYawDegrees
		{
			get
			{
				short value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetPoseAngleYawDegrees(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
		}

		/// <summary>
		/// Null when the native getter reports no yaw uncertainty.
		/// </summary>
		public short? PoseAngleUncertaintyYawDegrees
		{
			get
			{
				short value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetPoseAngleUncertaintyYawDegrees(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
		}

		/// <summary>
		/// Pitch in degrees and read-only here; SetPoseAnglePitchDegrees writes it together with
		/// its uncertainty.
		/// </summary>
		public short? PoseAnglePitchDegrees
		{
			get
			{
				short value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetPoseAnglePitchDegrees(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
		}

		public short? PoseAngleUncertaintyPitchDegrees
		{
			get
			{
				short value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetPoseAngleUncertaintyPitchDegrees(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
		}

		public short? PoseAngleRollDegrees
		{
			get
			{
				short value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetPoseAngleRollDegrees(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
		}

		public short? PoseAngleUncertaintyRollDegrees
		{
			get
			{
				short value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetPoseAngleUncertaintyRollDegrees(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
		}

		/// <summary>
		/// Returns the same collection object every time, and edits made through it go to this
		/// image's native feature point imports.
		/// </summary>
		public FeaturePointCollection FeaturePoints
		{
			get
			{
				return _featurePoints;
			}
		}

		public FcrFaceImageType FaceImageType
		{
			get
			{
				FcrFaceImageType val;
				NResult.Check(FcrFaceImageGetFaceImageType(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetFaceImageType(SafeHandle, value));
			}
		}

		public FcrImageDataType ImageDataType
		{
			get
			{
				FcrImageDataType val;
				NResult.Check(FcrFaceImageGetImageDataType(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetImageDataType(SafeHandle, value));
			}
		}

		/// <summary>
		/// Null when the native record has no width. Setting null passes IntPtr.Zero to the pointer
		/// overload to clear the field.
		/// </summary>
		public ushort? Width
		{
			get
			{
				ushort value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetWidthEx(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					ushort l_value = (ushort)value;
					NResult.Check(FcrFaceImageSetWidthEx(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetWidthEx(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Uses the same nullable mapping as Width, through the height imports.
		/// </summary>
		public ushort? Height
		{
			get
			{
				ushort value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetHeightEx(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					ushort l_value = (ushort)value;
					NResult.Check(FcrFaceImageSetHeightEx(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetHeightEx(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public BdifFaceSpatialSamplingRateLevel SpatialSamplingRateLevel
		{
			get
			{
				BdifFaceSpatialSamplingRateLevel val;
				NResult.Check(FcrFaceImageGetSpatialSamplingRateLevel(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetSpatialSamplingRateLevel(SafeHandle, value));
			}
		}

		public BdifFacePostAcquisitionProcessing PostAcquisitionProcessing
		{
			get
			{
				BdifFacePostAcquisitionProcessing val;
				NResult.Check(FcrFaceImageGetPostAcquisitionProcessing(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetPostAcquisitionProcessing(SafeHandle, value));
			}
		}

		/// <summary>
		/// An obsolete ushort field; its attribute points to the nullable uint DerivedFrom.
		/// </summary>
		[Obsolete("CrossReference is deprecated, use DerivedFrom instead.")]
		public ushort CrossReference
		{
			get
			{
				ushort val;
				NResult.Check(FcrFaceImageGetCrossReference(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetCrossReference(SafeHandle, value));
			}
		}

		/// <summary>
		/// Null when unset. A value is passed by reference to the native setter, and null is passed
		/// as a null pointer.
		/// </summary>
		public uint? DerivedFrom
		{
			get
			{
				uint hImageRecord;
				bool hasValue;
				NResult.Check(FcrFaceImageGetDerivedFrom(SafeHandle, out hImageRecord, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return hImageRecord;
			}
			set
			{
				if (value != null)
				{
					uint l_hImageRecord = (uint)value;
					NResult.Check(FcrFaceImageSetDerivedFrom(SafeHandle, ref l_hImageRecord));
				}
				else
				{
					NResult.Check(FcrFaceImageSetDerivedFrom(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Writing the standard colour space resets the vendor byte by passing 0.
		/// </summary>
		public FcrImageColorSpace ImageColorSpace
		{
			get
			{
				FcrImageColorSpace value;
				NResult.Check(FcrFaceImageGetImageColorSpace(SafeHandle, out value));
				return value;
			}
			set
			{
				SetImageColorSpace(value, 0);
			}
		}

		/// <summary>
		/// Writing a vendor byte also switches ImageColorSpace to FcrImageColorSpace.Vendor,
		/// because both go into one SetImageColorSpace call.
		/// </summary>
		public byte VendorImageColorSpace
		{
			get
			{
				byte value;
				NResult.Check(FcrFaceImageGetVendorImageColorSpace(SafeHandle, out value));
				return value;
			}
			set
			{
				SetImageColorSpace(FcrImageColorSpace.Vendor, value);
			}
		}

		/// <summary>
		/// Setting SourceType passes vendor value 0 along with it.
		/// </summary>
		public BdifImageSourceType SourceType
		{
			get
			{
				BdifImageSourceType val;
				NResult.Check(FcrFaceImageGetSourceType(SafeHandle, out val));
				return val;
			}
			set
			{
				SetSourceType(value, 0);
			}
		}

		/// <summary>
		/// Setting the vendor byte also forces SourceType to BdifImageSourceType.Vendor.
		/// </summary>
		public byte VendorSourceType
		{
			get
			{
				byte val;
				NResult.Check(FcrFaceImageGetVendorSourceType(SafeHandle, out val));
				return val;
			}
			set
			{
				SetSourceType(BdifImageSourceType.Vendor, value);
			}
		}

		[Obsolete("DeviceType is deprecated, use CaptureDeviceTypeId instead.")]
		public ushort DeviceType
		{
			get
			{
				ushort val;
				NResult.Check(FcrFaceImageGetDeviceType(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetDeviceType(SafeHandle, value));
			}
		}

		public ushort Quality
		{
			get
			{
				ushort val;
				NResult.Check(FcrFaceImageGetQuality(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetQuality(SafeHandle, value));
			}
		}

		/// <summary>
		/// An optional session id, using the same hasValue and null-pointer mapping as the other
		/// nullable properties.
		/// </summary>
		public uint? SessionId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetSessionId(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					uint l_value = (uint)value;
					NResult.Check(FcrFaceImageSetSessionId(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetSessionId(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public ushort? CameraToSubjectDistance
		{
			get
			{
				ushort value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetCameraToSubjectDistance(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					ushort l_value = (ushort)value;
					NResult.Check(FcrFaceImageSetCameraToSubjectDistance(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetCameraToSubjectDistance(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public FcrImageLossyTransformationAttempts LossyTransformationAttempts
		{
			get
			{
				FcrImageLossyTransformationAttempts val;
				NResult.Check(FcrFaceImageGetLossyTransformationAttempts(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetLossyTransformationAttempts(SafeHandle, value));
			}
		}

		public ushort? SensorDiagonal
		{
			get
			{
				ushort value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetSensorDiagonal(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					ushort l_value = (ushort)value;
					NResult.Check(FcrFaceImageSetSensorDiagonal(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetSensorDiagonal(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public ushort? LensFocalLength
		{
			get
			{
				ushort value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetLensFocalLength(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					ushort l_value = (ushort)value;
					NResult.Check(FcrFaceImageSetLensFocalLength(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetLensFocalLength(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public FcrImageCaptureDeviceSpectral CaptureDeviceSpectral
		{
			get
			{
				FcrImageCaptureDeviceSpectral val;
				NResult.Check(FcrFaceImageGetCaptureDeviceSpectral(SafeHandle, out val));
				return val;
			}
			set
			{
				NResult.Check(FcrFaceImageSetCaptureDeviceSpectral(SafeHandle, value));
			}
		}

		/// <summary>
		/// Head width here, and inter-eye distance, eye-to-mouth distance and head length below,
		/// are optional uint fields that use the hasValue and null-pointer mapping.
		/// </summary>
		public uint? ImageHeadWidth
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetImageHeadWidth(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					uint l_value = (uint)value;
					NResult.Check(FcrFaceImageSetImageHeadWidth(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetImageHeadWidth(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? ImageInterEyeDistance
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetImageInterEyeDistance(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					uint l_value = (uint)value;
					NResult.Check(FcrFaceImageSetImageInterEyeDistance(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetImageInterEyeDistance(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? ImageEyeToMouthDistance
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetImageEyeToMouthDistance(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					uint l_value = (uint)value;
					NResult.Check(FcrFaceImageSetImageEyeToMouthDistance(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetImageEyeToMouthDistance(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? ImageHeadLength
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(FcrFaceImageGetImageHeadLength(SafeHandle, out value, out hasValue));
				if (!hasValue)
				{
					return null;
				}
				return value;
			}
			set
			{
				if (value != null)
				{
					uint l_value = (uint)value;
					NResult.Check(FcrFaceImageSetImageHeadLength(SafeHandle, ref l_value));
				}
				else
				{
					NResult.Check(FcrFaceImageSetImageHeadLength(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Exchanged as a native object handle, through the base GetObject and SetObject helpers
		/// with the imported getter and setter.
		/// </summary>
		public EBdifPADDataBlock PADDataBlock
		{
			get
			{
				return GetObject<EBdifPADDataBlock>((GetObjectWithHandle)FcrFaceImageGetPADDataBlock, true);
			}
			set
			{
				SetObject<EBdifPADDataBlock>((SetObjectWithHandle)FcrFaceImageSetPADDataBlock, value);
			}
		}

		/// <summary>
		/// The reference colour schema and the image data are both NBuffer objects, moved through
		/// the same GetObject and SetObject pair as the PAD data block.
		/// </summary>
		public Neurotec.IO.NBuffer ReferenceColourSchema
		{
			get
			{
				return GetObject<Neurotec.IO.NBuffer>((GetObjectWithHandle)FcrFaceImageGetReferenceColourSchemaN, true);
			}
			set
			{
				SetObject<Neurotec.IO.NBuffer>((SetObjectWithHandle)FcrFaceImageSetReferenceColourSchemaN, value);
			}
		}

		public Neurotec.IO.NBuffer ImageData
		{
			get
			{
				return GetObject<Neurotec.IO.NBuffer>((GetObjectWithHandle)FcrFaceImageGetImageDataN, true);
			}
			set
			{
				SetObject<Neurotec.IO.NBuffer>((SetObjectWithHandle)FcrFaceImageSetImageDataN, value);
			}
		}

		/// <summary>
		/// Each collection property returns the instance created in the constructor. With no
		/// setter, the lists are edited in place.
		/// </summary>
		public QualityBlockCollection QualityBlocks
		{
			get
			{
				return _qualityBlocks;
			}
		}

		public CertificationIdBlockCollection CertificationIdBlocks
		{
			get
			{
				return _certificationIdBlocks;
			}
		}

		public ReferenceColourDefinitionAndValueBlockCollection ReferenceColourDefinitionAndValueBlocks
		{
			get
			{
				return _referenceColourDefinitionAndValueBlocks;
			}
		}

		#endregion
	}
}
