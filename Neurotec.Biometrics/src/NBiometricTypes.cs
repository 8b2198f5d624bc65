using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Neurotec.IO;
using Neurotec.Media;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	public static class NBiometricTypes
	{
		#region Constants

		/// <summary>
		/// Together with QualityMax, this bounds a real quality score to the range 0 to 100.
		/// </summary>
		public const byte QualityMin = 0;

		public const byte QualityMax = 100;

		/// <summary>
		/// This marker and QualityFailed sit outside the 0 to 100 score range, so they can never be
		/// mistaken for a real score.
		/// </summary>
		public const byte QualityUnknown = 254;

		public const byte QualityFailed = 255;

		/// <summary>
		/// Zero is reserved to mean no phrase is assigned.
		/// </summary>
		public const int PhraseIdUnknown = 0;

		#endregion

		#region Functions

		/// <summary>
		/// Every import in this class binds to this module name, and the platform resolves the file
		/// extension and prefix at load time.
		/// </summary>
		private const string NativeLibrary = "NBiometrics";

		[DllImport(NativeLibrary)]
		private static extern int NBiometricTypesTypeOf(out HNObject hValue);

		[DllImport(NativeLibrary)]
		private static extern int NTemplateSizeTypeOf(out HNObject hValue);

		#region NBiometricType

		[DllImport(NativeLibrary)]
		private static extern int NBiometricTypeTypeOf(out HNObject hValue);

		/// <summary>
		/// Checks whether given NBiometricType is valid.
		/// </summary>
		/// <param name="value">NBiometricType to check.</param>
		/// <returns>True if the bits are set well, false otherwise</returns>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NBiometricTypeIsValid(NBiometricType value);

		/// <summary>
		/// Returns whether given type is valid.
		/// </summary>
		/// <param name="value">NBiometricType to check.</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsBiometricTypeValid(NBiometricType value)
		{
			return NBiometricTypeIsValid(value);
		}

		#endregion

		#region NBiometricSubtype

		[DllImport(NativeLibrary)]
		private static extern int NBiometricSubtypeTypeOf(out HNObject hValue);

		/// <summary>
		/// Checks whether given subtype is valid.
		/// </summary>
		/// <param name="value">NBiometricSubtype to check.</param>
		/// <returns>True if the bits are set well, false otherwise</returns>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NBiometricSubtypeIsValid(NBiometricSubtype value);

		/// <summary>
		/// Returns whether given subtype is valid.
		/// </summary>
		/// <param name="value">NBiometricSubtype to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsBiometricSubtypeValid(NBiometricSubtype value)
		{
			return NBiometricSubtypeIsValid(value);
		}

		#endregion

		#region NBiometricStatus

		[DllImport(NativeLibrary)]
		private static extern int NBiometricStatusTypeOf(out HNObject hValue);

		/// <summary>
		/// Checks whether given biometric error code is valid.
		/// </summary>
		/// <param name="value">NBiometricStatus to check.</param>
		/// <returns>True if the bits are set well, false otherwise</returns>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NBiometricStatusIsValid(NBiometricStatus value);

		/// <summary>
		/// Checks whether biometric is a final status.
		/// </summary>
		/// <param name="value">NBiometricStatus to check.</param>
		/// <returns>True if given status is final</returns>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NBiometricStatusIsFinal(NBiometricStatus value);

		/// <summary>
		/// Returns whether given NBiometricStatus is valid.
		/// </summary>
		/// <param name="value">NBiometricStatus to check.</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsBiometricStatusValid(NBiometricStatus value)
		{
			return NBiometricStatusIsValid(value);
		}

		/// <summary>
		/// Returns whether given NBiometricStatus is final.
		/// </summary>
		/// <param name="value">NBiometricStatus to check.</param>
		/// <returns><c>true</c> if final, <c>false</c> otherwise</returns>
		public static bool IsBiometricStatusFinal(NBiometricStatus value)
		{
			return NBiometricStatusIsFinal(value);
		}

		#endregion

		#region NFImpressionType

		[DllImport(NativeLibrary)]
		private static extern int NFImpressionTypeTypeOf(out HNObject hValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsValidFinger(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsValidPalm(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsValid(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsGeneric(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsFinger(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsPalm(NFImpressionType value);

		/// <summary>
		/// Returns the finger impression type that corresponds to a palm impression type.
		/// </summary>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern NFImpressionType NFImpressionTypeToFinger(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsPlain(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsRolled(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsSwipe(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsContactless(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsContact(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsLiveScan(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsNonliveScan(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsLatent(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsOptical(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsNonOptical(NFImpressionType value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFImpressionTypeIsCompatibleWith(NFImpressionType value, NFImpressionType otherValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NFImpressionTypeIsOneOf(NFImpressionType value, [In] NFImpressionType[] supportedImpressionTypes, int supportedImressionTypeCount, out bool result);

		/// <summary>
		/// Returns whether given type is valid finger type.
		/// </summary>
		/// <param name="value">Impression type to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsImpressionTypeValidFinger(NFImpressionType value)
		{
			return NFImpressionTypeIsValidFinger(value);
		}

		/// <summary>
		/// Returns whether given type is valid palm type.
		/// </summary>
		/// <param name="value">Impression type to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsImpressionTypeValidPalm(NFImpressionType value)
		{
			return NFImpressionTypeIsValidPalm(value);
		}

		/// <summary>
		/// Returns whether given impression type is valid.
		/// </summary>
		/// <param name="value">Impression type to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsImpressionTypeValid(NFImpressionType value)
		{
			return NFImpressionTypeIsValid(value);
		}

		/// <summary>
		/// Returns whether given impression type is generic.
		/// </summary>
		/// <param name="value">Impression type to check</param>
		/// <returns><c>true</c> if generic, <c>false</c> otherwise</returns>
		public static bool IsImpressionTypeGeneric(NFImpressionType value)
		{
			return NFImpressionTypeIsGeneric(value);
		}

		/// <summary>
		/// Returns whether given type is finger type.
		/// </summary>
		/// <param name="value">Impression type to check</param>
		/// <returns><c>true</c> if finger type, <c>false</c> otherwise</returns>
		public static bool IsImpressionTypeFinger(NFImpressionType value)
		{
			return NFImpressionTypeIsFinger(value);
		}

		/// <summary>
		/// Returns whether given type is palm type.
		/// </summary>
		/// <param name="value">Impression type to check</param>
		/// <returns><c>true</c> if palm type, <c>false</c> otherwise</returns>
		public static bool IsImpressionTypePalm(NFImpressionType value)
		{
			return NFImpressionTypeIsPalm(value);
		}

		/// <summary>
		/// Converts palm type to its corresponding finger type.
		/// </summary>
		/// <param name="value">Impression type to convert</param>
		/// <returns>Corresponding finger type</returns>
		public static NFImpressionType ToImpressionTypeFinger(NFImpressionType value)
		{
			return NFImpressionTypeToFinger(value);
		}

		public static bool IsImpressionTypePlain(NFImpressionType value)
		{
			return NFImpressionTypeIsPlain(value);
		}

		public static bool IsImpressionTypeRolled(NFImpressionType value)
		{
			return NFImpressionTypeIsRolled(value);
		}

		public static bool IsImpressionTypeSwipe(NFImpressionType value)
		{
			return NFImpressionTypeIsSwipe(value);
		}

		public static bool IsImpressionTypeContactless(NFImpressionType value)
		{
			return NFImpressionTypeIsContactless(value);
		}

		public static bool IsImpressionTypeContact(NFImpressionType value)
		{
			return NFImpressionTypeIsContact(value);
		}

		public static bool IsImpressionTypeLiveScan(NFImpressionType value)
		{
			return NFImpressionTypeIsLiveScan(value);
		}

		public static bool IsImpressionTypeNonliveScan(NFImpressionType value)
		{
			return NFImpressionTypeIsNonliveScan(value);
		}

		public static bool IsImpressionTypeLatent(NFImpressionType value)
		{
			return NFImpressionTypeIsLatent(value);
		}

		public static bool IsImpressionTypeOptical(NFImpressionType value)
		{
			return NFImpressionTypeIsOptical(value);
		}

		public static bool IsImpressionTypeNonOptical(NFImpressionType value)
		{
			return NFImpressionTypeIsNonOptical(value);
		}

		/// <summary>
		/// Compatibility is decided natively, so it should not be assumed to be symmetric.
		/// </summary>
		public static bool IsImpressionTypeCompatibleWith(NFImpressionType value, NFImpressionType otherValue)
		{
			return NFImpressionTypeIsCompatibleWith(value, otherValue);
		}

		/// <summary>
		/// Returns whether value matches any entry of supportedImpressionTypes. The matching rule
		/// is decided natively.
		/// </summary>
		public static bool IsImpressionTypeOneOf(NFImpressionType value, NFImpressionType[] supportedImpressionTypes)
		{
			bool result;
			// A null array is sent as a count of zero rather than dereferenced, so this call
			// tolerates null. A nonzero native result is raised by NResult.Check, and the result
			// is returned only after that check.
			NResult.Check(NFImpressionTypeIsOneOf(value, supportedImpressionTypes, supportedImpressionTypes == null ? 0 : supportedImpressionTypes.Length, out result));
			return result;
		}

		#endregion

		#region NFPosition

		[DllImport(NativeLibrary)]
		private static extern int NFPositionTypeOf(out HNObject hValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsValidTheFinger(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsValidFinger(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsValidPalm(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsValid(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsTheFinger(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsFinger(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsThePalm(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsPalm(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsSingleFinger(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsTwoFingers(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsThreeFingers(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsFourFingers(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsKnown(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsRight(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsLeft(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsLeftAndRight(NFPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsCompatibleWith(NFPosition value, NFPosition otherValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPositionIsCompatibleWithImpressionType(NFPosition value, NFImpressionType imp);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NFPositionIsOneOf(NFPosition value, [In] NFPosition[] supportedPositions, int supportedPositionCount, out bool result);

		[DllImport(NativeLibrary)]
		private static extern int NFPositionGetAvailableParts(NFPosition value, [In] NFPosition[] arMissingPositions, int missingPositionCount, IntPtr /*NFPosition* */arResults, int resultsLength);

		/// <summary>
		/// Returns whether given position is valid for finger.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsPositionValidTheFinger(NFPosition value)
		{
			return NFPositionIsValidTheFinger(value);
		}

		/// <summary>
		/// Returns whether given position is valid for finger.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsPositionValidFinger(NFPosition value)
		{
			return NFPositionIsValidFinger(value);
		}

		/// <summary>
		/// Returns whether given position is valid for palm.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsPositionValidPalm(NFPosition value)
		{
			return NFPositionIsValidPalm(value);
		}

		/// <summary>
		/// Returns whether given position is valid.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsPositionValid(NFPosition value)
		{
			return NFPositionIsValid(value);
		}

		/// <summary>
		/// Returns whether given position is positiion of the finger.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is position of the finger, <c>false</c> otherwise</returns>
		public static bool IsPositionTheFinger(NFPosition value)
		{
			return NFPositionIsTheFinger(value);
		}

		/// <summary>
		/// Returns whether given position is finger position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is finger position, <c>false</c> otherwise</returns>
		public static bool IsPositionFinger(NFPosition value)
		{
			return NFPositionIsFinger(value);
		}

		/// <summary>
		/// Returns whether given position is position of a palm.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is position of the palm, <c>false</c> otherwise</returns>
		public static bool IsPositionThePalm(NFPosition value)
		{
			return NFPositionIsThePalm(value);
		}

		/// <summary>
		/// Returns whether given position is palm position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is palm position, <c>false</c> otherwise</returns>
		public static bool IsPositionPalm(NFPosition value)
		{
			return NFPositionIsPalm(value);
		}

		/// <summary>
		/// Returns whether given position is valid single finger position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is single fingerprint, <c>false</c> otherwise</returns>
		public static bool IsPositionSingleFinger(NFPosition value)
		{
			return NFPositionIsSingleFinger(value);
		}

		/// <summary>
		/// Returns whether given position is valid two finger position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is two fingerprints, <c>false</c> otherwise</returns>
		public static bool IsPositionTwoFingers(NFPosition value)
		{
			return NFPositionIsTwoFingers(value);
		}

		/// <summary>
		/// Returns whether given position is valid three finger position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is three fingerprints, <c>false</c> otherwise</returns>
		public static bool IsPositionThreeFingers(NFPosition value)
		{
			return NFPositionIsThreeFingers(value);
		}

		/// <summary>
		/// Returns whether given position is valid four finger position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is four fingerprints, <c>false</c> otherwise</returns>
		public static bool IsPositionFourFingers(NFPosition value)
		{
			return NFPositionIsFourFingers(value);
		}

		/// <summary>
		/// Returns whether given position is known position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is known, <c>false</c> otherwise</returns>
		public static bool IsPositionKnown(NFPosition value)
		{
			return NFPositionIsKnown(value);
		}

		/// <summary>
		/// Returns whether given position is valid right hand position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is right hand position, <c>false</c> otherwise</returns>
		public static bool IsPositionRight(NFPosition value)
		{
			return NFPositionIsRight(value);
		}

		/// <summary>
		/// Returns whether given position is valid left hand position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is left hand position, <c>false</c> otherwise</returns>
		public static bool IsPositionLeft(NFPosition value)
		{
			return NFPositionIsLeft(value);
		}

		/// <summary>
		/// Returns whether given position is valid left and right hand position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is both right and left hand, <c>false</c> otherwise</returns>
		public static bool IsPositionLeftAndRight(NFPosition value)
		{
			return NFPositionIsLeftAndRight(value);
		}

		/// <summary>
		/// Returns whether proper positions are compatible.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <param name="otherValue">The other position</param>
		/// <returns><c>true</c> if compatible, <c>false</c> otherwise</returns>
		public static bool IsPositionCompatibleWith(NFPosition value, NFPosition otherValue)
		{
			return NFPositionIsCompatibleWith(value, otherValue);
		}


		/// <summary>
		/// Returns whether positions are compatible with the specified impression type.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <param name="imp">Impression type</param>
		/// <returns><c>true</c> if compatible, <c>false</c> otherwise</returns>
		public static bool IsPositionCompatibleWith(NFPosition value, NFImpressionType imp)
		{
			return NFPositionIsCompatibleWithImpressionType(value, imp);
		}

		public static bool IsPositionOneOf(NFPosition value, NFPosition[] supportedPositions)
		{
			bool result;
			// Same pattern as the impression-type version: null is passed as a zero count, and any
			// native failure is thrown before result is read.
			NResult.Check(NFPositionIsOneOf(value, supportedPositions, supportedPositions == null ? 0 : supportedPositions.Length, out result));
			return result;
		}

		/// <summary>
		/// Returns the parts of a multi-finger or palm position that are still available once the
		/// given missing positions are removed. A null missingPositions array is sent as a count of
		/// zero.
		/// </summary>
		public static NFPosition[] GetPositionAvailableParts(NFPosition value, NFPosition[] missingPositions)
		{
			// Two passes against the native call: the first passes a null buffer and zero length,
			// so the return value is the count of available parts, and it sizes the array. The
			// second fills that array, and its return value is the count actually written, which
			// ToArray uses to trim the result.
			using (ValueTypeArray<NFPosition> result = new ValueTypeArray<NFPosition>(NResult.Check(NFPositionGetAvailableParts(value, missingPositions, missingPositions == null ? 0 : missingPositions.Length, IntPtr.Zero, 0))))
				return result.ToArray(NResult.Check(NFPositionGetAvailableParts(value, missingPositions, missingPositions == null ? 0 : missingPositions.Length, ((NativeArray)result).Ptr, ((NativeArray)result).Length)));
		}

		#endregion

		#region NEPosition

		[DllImport(NativeLibrary)]
		private static extern int NEPositionTypeOf(out HNObject hValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsValidTheEye(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsValid(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsTheEye(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsSingleEye(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsTwoEyes(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsKnown(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsRight(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsLeft(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NEPositionIsRightAndLeft(NEPosition value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NEPositionIsOneOf(NEPosition value, [In] NEPosition[] supportedPositions, int supportedPositionCount, out bool result);

		[DllImport(NativeLibrary)]
		private static extern int NEPositionGetAvailableParts(NEPosition value, [In] NEPosition[] arMissingPositions, int missingPositionCount, IntPtr /*NEPosition* */arResults, int resultsLength);

		/// <summary>
		/// Returns whether given position is valid for iris.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsPositionValidTheEye(NEPosition value)
		{
			return NEPositionIsValidTheEye(value);
		}

		/// <summary>
		/// Returns whether given position is valid.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if valid, <c>false</c> otherwise</returns>
		public static bool IsPositionValid(NEPosition value)
		{
			return NEPositionIsValid(value);
		}

		/// <summary>
		/// Returns whether given position is positiion of the iris.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is position of the iris, <c>false</c> otherwise</returns>
		public static bool IsPositionTheEye(NEPosition value)
		{
			return NEPositionIsTheEye(value);
		}

		/// <summary>
		/// Returns whether given position is valid single iris position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is single iris, <c>false</c> otherwise</returns>
		public static bool IsPositionSingleEye(NEPosition value)
		{
			return NEPositionIsSingleEye(value);
		}

		/// <summary>
		/// Returns whether given position is valid two iris position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is both irises, <c>false</c> otherwise</returns>
		public static bool IsPositionTwoEyes(NEPosition value)
		{
			return NEPositionIsTwoEyes(value);
		}

		/// <summary>
		/// Returns whether given position is known position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is known, <c>false</c> otherwise</returns>
		public static bool IsPositionKnown(NEPosition value)
		{
			return NEPositionIsKnown(value);
		}

		/// <summary>
		/// Returns whether given position is valid right eye position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is right eye, <c>false</c> otherwise</returns>
		public static bool IsPositionRight(NEPosition value)
		{
			return NEPositionIsRight(value);
		}

		/// <summary>
		/// Returns whether given position is valid left eye position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is left eye, <c>false</c> otherwise</returns>
		public static bool IsPositionLeft(NEPosition value)
		{
			return NEPositionIsLeft(value);
		}

		/// <summary>
		/// Returns whether given position is valid left and right eye position.
		/// </summary>
		/// <param name="value">Position to check</param>
		/// <returns><c>true</c> if position is both - right and left eye, <c>false</c> otherwise</returns>
		public static bool IsPositionRightAndLeft(NEPosition value)
		{
			return NEPositionIsRightAndLeft(value);
		}

		public static bool IsPositionOneOf(NEPosition value, NEPosition[] supportedPositions)
		{
			bool result;
			// A null array is passed with a count of zero. A native failure throws rather than
			// returning a default of false.
			NResult.Check(NEPositionIsOneOf(value, supportedPositions, supportedPositions == null ? 0 : supportedPositions.Length, out result));
			return result;
		}

		/// <summary>
		/// Returns the parts of an eye position that remain once the given missing positions are
		/// taken away. A null missingPositions array is passed as a count of zero.
		/// </summary>
		public static NEPosition[] GetPositionAvailableParts(NEPosition value, NEPosition[] missingPositions)
		{
			// Same two-pass pattern as the finger version: size the buffer with a null pointer and
			// zero length, then fill it and trim to the returned count. The native result is
			// passed through NResult.Check both times, so a failure in either pass throws before
			// any array is returned.
			using (ValueTypeArray<NEPosition> result = new ValueTypeArray<NEPosition>(NResult.Check(NEPositionGetAvailableParts(value, missingPositions, missingPositions == null ? 0 : missingPositions.Length, IntPtr.Zero, 0))))
				return result.ToArray(NResult.Check(NEPositionGetAvailableParts(value, missingPositions, missingPositions == null ? 0 : missingPositions.Length, ((NativeArray)result).Ptr, ((NativeArray)result).Length)));
		}

		#endregion

		#region NFPatternClass

		[DllImport(NativeLibrary)]
		private static extern int NFPatternClassTypeOf(out HNObject hValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPatternClassIsValid(NFPatternClass value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NFPatternClassIsValidForPosition(NFPatternClass value, NFPosition pos);

		/// <summary>
		/// Returns whether given value is valid.
		/// </summary>
		/// <param name="value">Pattern class to check</param>
		public static bool IsPatternClassValid(NFPatternClass value)
		{
			return NFPatternClassIsValid(value);
		}

		/// <summary>
		/// Returns whether given value is valid for given finger position.
		/// </summary>
		/// <param name="value">Pattern class to check</param>
		/// <param name="pos">Finger position</param>
		public static bool IsPatternClassValidFor(NFPatternClass value, NFPosition pos)
		{
			return NFPatternClassIsValidForPosition(value, pos);
		}

		#endregion

		#region NFMinutiaFormat

		[DllImport(NativeLibrary)]
		private static extern int NFMinutiaFormatTypeOf(out HNObject hValue);

		#endregion

		#region NFMinutiaType

		[DllImport(NativeLibrary)]
		private static extern int NFMinutiaTypeTypeOf(out HNObject hValue);

		#endregion

		#region NFRidgeCountsType

		[DllImport(NativeLibrary)]
		private static extern int NFRidgeCountsTypeTypeOf(out HNObject hValue);

		#endregion

		#region NGender

		[DllImport(NativeLibrary)]
		private static extern int NGenderTypeOf(out HNObject hValue);

		#endregion

		#region NLivenessMode

		[DllImport(NativeLibrary)]
		private static extern int NLivenessModeTypeOf(out HNObject hValue);

		#endregion

		#region NLivenessAction

		[DllImport(NativeLibrary)]
		private static extern int NLivenessActionTypeOf(out HNObject hValue);

		#endregion

		#region NAlgorithmOptimization

		[DllImport(NativeLibrary)]
		private static extern int NAlgorithmOptimizationTypeOf(out HNObject hValue);

		#endregion

		#region NCanonicalFacePosition

		[DllImport(NativeLibrary)]
		private static extern int NCanonicalFacePositionTypeOf(out HNObject hValue);

		#endregion

		#region NLivenessInputTypes

		[DllImport(NativeLibrary)]
		private static extern int NLivenessInputTypesTypeOf(out HNObject hValue);

		#endregion

		#region NLivenessOutputTypes

		[DllImport(NativeLibrary)]
		private static extern int NLivenessOutputTypesTypeOf(out HNObject hValue);

		#endregion

		#region NFaceSelectionMode

		[DllImport(NativeLibrary)]
		private static extern int NFaceSelectionModeTypeOf(out HNObject hValue);

		#endregion

		#region NIcaoWarnings

		[DllImport(NativeLibrary)]
		private static extern int NIcaoWarningsTypeOf(out HNObject hValue);

		#endregion

		#region NEImageType

		[DllImport(NativeLibrary)]
		private static extern int NEImageTypeTypeOf(out HNObject hValue);

		#endregion

		#region NfiqQuality

		[DllImport(NativeLibrary)]
		private static extern int NfiqQualityTypeOf(out HNObject hValue);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NfiqQualityIsValid(NfiqQuality value);

		/// <summary>
		/// Unlike most checks in this class, this one returns a status code, and the answer comes
		/// back through an out parameter marshaled as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NfiqIsValid(NVersion version, byte value, [MarshalAs(UnmanagedType.Bool)] out bool isValid);

		/// <summary>
		/// These conversions return status codes, so a value that cannot be converted is reported
		/// as an exception through NResult.Check rather than as a sentinel value.
		/// </summary>
		[DllImport(NativeLibrary)]
		private static extern int NBiometricNfiqQualityToNfiq1(NfiqQuality nfiqQuality, out byte nfiq1);

		[DllImport(NativeLibrary)]
		private static extern int NBiometricNfiq1ToNfiqQuality(byte nfiq1, out NfiqQuality nfiqQuality);

		public static bool IsNfiqQualityValid(NfiqQuality value)
		{
			return NfiqQualityIsValid(value);
		}

		/// <summary>
		/// Validates a raw NFIQ byte against the given NFIQ version. The same byte can be valid
		/// under one version and invalid under another, which is why the version is required.
		/// </summary>
		public static bool IsNfiqValid(NVersion version, byte value)
		{
			bool isValid;
			NResult.Check(NfiqIsValid(version, value, out isValid));
			return isValid;
		}

		/// <summary>
		/// Converts NfiqQuality to NFIQ1 value.
		/// </summary>
		/// <returns>NFIQ 1 value that corresponds to the given NfiqQuality</returns>
		public static byte NfiqQualityToNfiq1(NfiqQuality nfiqQuality)
		{
			byte nfiq1;
			NResult.Check(NBiometricNfiqQualityToNfiq1(nfiqQuality, out nfiq1));
			return nfiq1;
		}

		/// <summary>
		/// Converts NFIQ1 to NfiqQuality value.
		/// </summary>
		/// <returns>NfiqQuality that corresponds to the given NFIQ1 value</returns>
		public static NfiqQuality Nfiq1ToNfiqQuality(byte nfiq1)
		{
			NfiqQuality nfiqQuality;
			NResult.Check(NBiometricNfiq1ToNfiqQuality(nfiq1, out nfiqQuality));
			return nfiqQuality;
		}

		#endregion

		#region Angle

		/// <summary>
		/// Angles cross this boundary as integers in the library's own units, and these functions
		/// convert them to and from degrees and radians. Converting to a float or double and back
		/// is not guaranteed to give the original integer.
		/// </summary>
		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern float NBiometricAngleToDegrees(int value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NBiometricAngleFromDegrees(float value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern double NBiometricAngleToRadians(int value);

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern int NBiometricAngleFromRadians(double value);

		[DllImport(NativeLibrary)]
		private static extern int NBiometricAngleToStringN(int value, HNString hFormat, out HNString hValue);

		/// <summary>
		/// Converts a native integer angle to degrees.
		/// </summary>
		public static float AngleToDegrees(int value)
		{
			return NBiometricAngleToDegrees(value);
		}

		/// <summary>
		/// Converts degrees to the nearest native integer angle representation. Rounding follows
		/// the native implementation.
		/// </summary>
		public static int AngleFromDegrees(float value)
		{
			return NBiometricAngleFromDegrees(value);
		}

		public static double AngleToRadians(int value)
		{
			return NBiometricAngleToRadians(value);
		}

		public static int AngleFromRadians(double value)
		{
			return NBiometricAngleFromRadians(value);
		}

		public static string AngleToString(int value)
		{
			// A null format is passed through to the native formatter, which chooses its own
			// default layout.
			return AngleToString(value, null);
		}

		/// <summary>
		/// Formats an angle in the native library's internal integer units as text. Any failure
		/// reported by the native call is raised through NResult.Check.
		/// </summary>
		public static string AngleToString(int value, string format)
		{
			// The native string handle is produced inside the format wrapper's using block, but it
			// is released in its own using block. This way the format string is freed even when
			// the call throws, and the result handle is freed once it has been copied into a
			// managed string.
			HNString hString;
			using (NStringWrapper hFormat = new NStringWrapper(format))
			{
				NResult.Check(NBiometricAngleToStringN(value, (HNString)hFormat, out hString));
			}
			using (hString)
			{
				return hString.ToString();
			}
		}

		#endregion

		#region Quality

		[DllImport(NativeLibrary)]
		[ResourceExposure(ResourceScope.None)]
		private static extern bool NBiometricQualityIsValid(byte value);

		/// <summary>
		/// Valid values are checked natively. QualityMin to QualityMax (0 to 100) form the score
		/// range, and 254 and 255 are reserved as the unknown and failed markers.
		/// </summary>
		public static bool IsQualityValid(byte value)
		{
			return NBiometricQualityIsValid(value);
		}

		[DllImport(NativeLibrary)]
		private static extern int NBiometricQualityToStringN(byte value, HNString hFormat, out HNString hValue);

		public static string QualityToString(byte value)
		{
			// A null format leaves the choice of layout to the native formatter.
			return QualityToString(value, null);
		}

		/// <summary>
		/// Formats a quality byte as text. It uses the same ownership pattern as AngleToString: the
		/// format wrapper is disposed first, then the returned native string.
		/// </summary>
		public static string QualityToString(byte value, string format)
		{
			HNString hString;
			using (NStringWrapper hFormat = new NStringWrapper(format))
			{
				NResult.Check(NBiometricQualityToStringN(value, (HNString)hFormat, out hString));
			}
			using (hString)
			{
				return hString.ToString();
			}
		}

		#endregion

		#region Static Properties

		/// <summary>
		/// Each property looks up the native type description through its TypeOf export. The true
		/// argument is passed to NObject.GetObject on every call, so each read asks the native side
		/// again.
		/// </summary>
		public static NType NativeType
		{
			get
			{
				// This is the type description for NBiometricTypes itself, which the constructor
				// registers together with the feature structures.
				return NObject.GetObject<NType>(NBiometricTypesTypeOf, true);
			}
		}

		public static NType NBiometricTypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NBiometricTypeTypeOf, true);
			}
		}

		public static NType NBiometricSubtypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NBiometricSubtypeTypeOf, true);
			}
		}

		public static NType NBiometricStatusNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NBiometricStatusTypeOf, true);
			}
		}

		public static NType NFImpressionTypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFImpressionTypeTypeOf, true);
			}
		}

		public static NType NFPositionNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFPositionTypeOf, true);
			}
		}

		public static NType NEPositionNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NEPositionTypeOf, true);
			}
		}

		public static NType NFPatternClassNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFPatternClassTypeOf, true);
			}
		}

		public static NType NFMinutiaFormatNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFMinutiaFormatTypeOf, true);
			}
		}

		public static NType NFMinutiaTypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFMinutiaTypeTypeOf, true);
			}
		}

		public static NType NFRidgeCountsTypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NFRidgeCountsTypeTypeOf, true);
			}
		}

		public static NType NGenderNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NGenderTypeOf, true);
			}
		}

		public static NType NLivenessModeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NLivenessModeTypeOf, true);
			}
		}

		public static NType NLivenessActionNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NLivenessActionTypeOf, true);
			}
		}

		public static NType NIcaoWarningsNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NIcaoWarningsTypeOf, true);
			}
		}

		public static NType NEImageTypeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NEImageTypeTypeOf, true);
			}
		}

		public static NType NfiqQualityNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NfiqQualityTypeOf, true);
			}
		}

		public static NType NTemplateSizeNativeType
		{
			get
			{
				return NObject.GetObject<NType>(NTemplateSizeTypeOf, true);
			}
		}

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// Registers every native type description against its managed enum, so the mapping exists
		/// before any member of this class is first used. NTemplateSizeTypeOf has a property but is
		/// never registered here.
		/// </summary>
		static NBiometricTypes()
		{
			NTypeMap.Add(NBiometricTypeTypeOf, typeof(NBiometricType));
			NTypeMap.Add(NBiometricSubtypeTypeOf, typeof(NBiometricSubtype));
			NTypeMap.Add(NBiometricStatusTypeOf, typeof(NBiometricStatus));
			NTypeMap.Add(NFImpressionTypeTypeOf, typeof(NFImpressionType));
			NTypeMap.Add(NFPositionTypeOf, typeof(NFPosition));
			NTypeMap.Add(NEPositionTypeOf, typeof(NEPosition));
			NTypeMap.Add(NFPatternClassTypeOf, typeof(NFPatternClass));
			NTypeMap.Add(NFMinutiaFormatTypeOf, typeof(NFMinutiaFormat));
			NTypeMap.Add(NFMinutiaTypeTypeOf, typeof(NFMinutiaType));
			NTypeMap.Add(NFRidgeCountsTypeTypeOf, typeof(NFRidgeCountsType));
			NTypeMap.Add(NGenderTypeOf, typeof(NGender));
			NTypeMap.Add(NLivenessModeTypeOf, typeof(NLivenessMode));
			NTypeMap.Add(NLivenessActionTypeOf, typeof(NLivenessAction));
			NTypeMap.Add(NLivenessOutputTypesTypeOf, typeof(NLivenessOutputTypes));
			NTypeMap.Add(NCanonicalFacePositionTypeOf, typeof(NCanonicalFacePosition));
			NTypeMap.Add(NLivenessInputTypesTypeOf, typeof(NLivenessInputTypes));
			NTypeMap.Add(NAlgorithmOptimizationTypeOf, typeof(NAlgorithmOptimization));
			NTypeMap.Add(NFaceSelectionModeTypeOf, typeof(NFaceSelectionMode));
			NTypeMap.Add(NIcaoWarningsTypeOf, typeof(NIcaoWarnings));
			NTypeMap.Add(NEImageTypeTypeOf, typeof(NEImageType));
			NTypeMap.Add(NfiqQualityTypeOf, typeof(NfiqQuality));
			// This entry maps the type of NBiometricTypes itself, and it also lists the structures
			// NFMinutia, NFMinutiaNeighbor, NFCore, NFDelta, NFDoubleCore, NLFeaturePoint and
			// NBiometricQualityBlock. Each of the other lines maps a single enum.
			NTypeMap.Add(NBiometricTypesTypeOf, typeof(NBiometricTypes), typeof(NFMinutia), typeof(NFMinutiaNeighbor), typeof(NFCore), typeof(NFDelta), typeof(NFDoubleCore), typeof(NLFeaturePoint), typeof(NBiometricQualityBlock));
		}

		#endregion
	}
}
