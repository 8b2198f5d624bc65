/*
 * Wraps a native fingerprint or palm feature record in a managed object. Every property, method
 * and collection member forwards to a native call on the record's handle and hands the returned
 * status code to NResult.Check. Records are built only through a private handle-taking
 * constructor. Static Create helpers feed it: they build an empty record of given size and
 * resolution, parse one from a byte array or NBuffer, or convert another record to a template
 * size. Static getters read a single header value, or the serialized size, straight from bytes
 * without building a record. Seven nested collection classes expose the record's minutiae,
 * per-minutia neighbors, cores, deltas, double cores, possible positions and quality blocks, and
 * each one calls native functions on the owner's handle.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Sealed managed face of one native record handle. The record's data lives in native memory,
	/// and the only managed instance fields are the seven collection wrappers assigned in the
	/// private constructor. The class declares no Clone of its own, so ICloneable is satisfied by a
	/// member inherited from NObject.
	/// </summary>
	public sealed class NFRecord : NObject, ICloneable
	{
		#region Native methods

		#region NFMinutiaOrderTypeOf

		/// <summary>
		/// Native type lookups: each returns a status code and hands back a handle to the native
		/// type descriptor through the out parameter. The static constructor and the NativeType
		/// properties pass these functions as delegates.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFMinutiaOrderTypeOf(out HNObject hValue);

		#endregion

		#region NFMinutiaTruncationAlgorithmTypeOf

		[DllImport("NBiometrics")]
		private static extern int NFMinutiaTruncationAlgorithmTypeOf(out HNObject hValue);

		#endregion

		#region NFRecordTypeOf

		[DllImport("NBiometrics")]
		private static extern int NFRecordTypeOf(out HNObject hValue);

		#endregion

		#region NFRecordGetMaxSize

		/// <summary>
		/// Computes an upper bound on the serialized size from counts and format choices alone,
		/// with no record needed. The bound comes back as a native size in the UIntPtr, which
		/// GetMaxSize narrows to int.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordGetMaxSize(int version, bool isPalm, NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight, out UIntPtr size);

		#endregion

		#region NFRecordCheckN

		/// <summary>
		/// Functions ending in N take an NBuffer handle. Their partners without N take a managed
		/// array plus an explicit byte length, which the callers compute from the array.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordCheckN(HNObject hBuffer);

		#endregion

		#region NFRecordCheck

		[DllImport("NBiometrics")]
		private static extern int NFRecordCheck(byte[] buffer, UIntPtr bufferSize);

		#endregion

		#region NFRecordGetSizeMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetSizeMemN(HNObject hBuffer, out UIntPtr value);

		#endregion

		#region NFRecordGetSizeMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetSizeMem(byte[] buffer, UIntPtr bufferSize, out UIntPtr value);

		#endregion

		#region NFRecordGetWidthMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetWidthMemN(HNObject hBuffer, out ushort value);

		#endregion

		#region NFRecordGetWidthMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetWidthMem(byte[] buffer, UIntPtr bufferSize, out ushort value);

		#endregion

		#region NFRecordGetHeightMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetHeightMemN(HNObject hBuffer, out ushort value);

		#endregion

		#region NFRecordGetHeightMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetHeightMem(byte[] buffer, UIntPtr bufferSize, out ushort value);

		#endregion

		#region NFRecordGetHorzResolutionMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetHorzResolutionMemN(HNObject hBuffer, out ushort value);

		#endregion

		#region NFRecordGetHorzResolutionMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetHorzResolutionMem(byte[] buffer, UIntPtr bufferSize, out ushort value);

		#endregion

		#region NFRecordGetVertResolutionMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetVertResolutionMemN(HNObject hBuffer, out ushort value);

		#endregion

		#region NFRecordGetVertResolutionMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetVertResolutionMem(byte[] buffer, UIntPtr bufferSize, out ushort value);

		#endregion

		#region NFRecordGetPositionMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetPositionMemN(HNObject hBuffer, out NFPosition value);

		#endregion

		#region NFRecordGetPositionMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetPositionMem(byte[] buffer, UIntPtr bufferSize, out NFPosition value);

		#endregion

		#region NFRecordGetImpressionTypeMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetImpressionTypeMemN(HNObject hBuffer, out NFImpressionType value);

		#endregion

		#region NFRecordGetImpressionTypeMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetImpressionTypeMem(byte[] buffer, UIntPtr bufferSize, out NFImpressionType value);

		#endregion

		#region NFRecordGetPatternClassMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetPatternClassMemN(HNObject hBuffer, out NFPatternClass value);

		#endregion

		#region NFRecordGetPatternClassMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetPatternClassMem(byte[] buffer, UIntPtr bufferSize, out NFPatternClass value);

		#endregion

		#region NFRecordGetQualityMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetQualityMemN(HNObject hBuffer, out byte value);

		#endregion

		#region NFRecordGetQualityMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetQualityMem(byte[] buffer, UIntPtr bufferSize, out byte value);

		#endregion

		#region NFRecordGetGMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetGMemN(HNObject hBuffer, out byte value);

		#endregion

		#region NFRecordGetGMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetGMem(byte[] buffer, UIntPtr bufferSize, out byte value);

		#endregion

		#region NFRecordGetCbeffProductTypeMemN

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetCbeffProductTypeMemN(HNObject hBuffer, out ushort value);

		#endregion

		#region NFRecordGetCbeffProductTypeMem

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetCbeffProductTypeMem(byte[] buffer, UIntPtr bufferSize, out ushort value);

		#endregion

		#region NFRecordCreateEx

		/// <summary>
		/// Creates an empty record with fixed dimensions and resolutions. Width, height and both
		/// resolutions have only getters on this class, so the values chosen here stay as they are.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordCreateEx(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags, out HNObject hRecord);

		#endregion

		#region NFRecordCreateFromMemoryN

		/// <summary>
		/// Parses a record from NBuffer memory. pSize reports a size that the three-argument
		/// NBuffer Create converts to int and returns through its own out parameter.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordCreateFromMemoryN(HNObject hBuffer, uint flags, out UIntPtr pSize, out HNObject hRecord);

		#endregion

		#region NFRecordCreateFromMemory

		/// <summary>
		/// Byte-array twin of the parse call. Its only caller always passes flags 0 and discards
		/// pSize.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordCreateFromMemory(byte[] buffer, UIntPtr bufferSize, uint flags, out UIntPtr pSize, out HNObject hRecord);

		#endregion

		#region NFRecordCreateFromNFRecord

		/// <summary>
		/// Derives a separate destination handle from the source record's handle at the requested
		/// NTemplateSize. The source wrapper stays a distinct object with its own handle.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordCreateFromNFRecord(HNObject hSrcRecord, NTemplateSize dstTemplateSize, uint flags, out HNObject hDstRecord);

		#endregion

		#region NFRecordSortMinutiae

		/// <summary>
		/// In-place edits on the record's minutiae and area. None of them returns data, so the
		/// status code is the only feedback.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordSortMinutiae(HNObject hRecord, NFMinutiaOrder order);

		#endregion

		#region NFRecordTruncateMinutiaeByQuality

		[DllImport("NBiometrics")]
		private static extern int NFRecordTruncateMinutiaeByQuality(HNObject hRecord, byte threshold, int maxCount);

		#endregion

		#region NFRecordTruncateMinutiae

		[DllImport("NBiometrics")]
		private static extern int NFRecordTruncateMinutiae(HNObject hRecord, int maxCount);

		#endregion

		#region NFRecordTruncateMinutiaeEx

		/// <summary>
		/// Truncation variant that also takes an NFMinutiaTruncationAlgorithm. The enum's native
		/// type is registered in the static constructor.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordTruncateMinutiaeEx(HNObject hRecord, NFMinutiaTruncationAlgorithm minutiaeTruncation, int maxCount);

		#endregion

		#region NFRecordCropArea

		[DllImport("NBiometrics")]
		private static extern int NFRecordCropArea(HNObject hRecord, int x, int y, int width, int height);

		#endregion

		#region NFRecordGetRequiresUpdate

		/// <summary>
		/// Flag read and written directly on the native record. Nothing in this class sets or
		/// clears it as a side effect of other calls.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordGetRequiresUpdate(HNObject hRecord, out bool value);

		#endregion

		#region NFRecordSetRequiresUpdate

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetRequiresUpdate(HNObject hRecord, bool value);

		#endregion

		#region NFRecordGetWidth

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetWidth(HNObject hRecord, out ushort value);

		#endregion

		#region NFRecordGetHeight

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetHeight(HNObject hRecord, out ushort value);

		#endregion

		#region NFRecordGetHorzResolution

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetHorzResolution(HNObject hRecord, out ushort value);

		#endregion

		#region NFRecordGetVertResolution

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetVertResolution(HNObject hRecord, out ushort value);

		#endregion

		#region NFRecordGetPosition

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetPosition(HNObject hRecord, out NFPosition value);

		#endregion

		#region NFRecordSetPosition

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetPosition(HNObject hRecord, NFPosition value);

		#endregion

		#region NFRecordGetImpressionType

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetImpressionType(HNObject hRecord, out NFImpressionType value);

		#endregion

		#region NFRecordSetImpressionType

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetImpressionType(HNObject hRecord, NFImpressionType value);

		#endregion

		#region NFRecordGetPatternClass

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetPatternClass(HNObject hRecord, out NFPatternClass value);

		#endregion

		#region NFRecordSetPatternClass

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetPatternClass(HNObject hRecord, NFPatternClass value);

		#endregion

		#region NFRecordGetQuality

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetQuality(HNObject hRecord, out byte value);

		#endregion

		#region NFRecordSetQuality

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetQuality(HNObject hRecord, byte value);

		#endregion

		#region NFRecordGetNfiq

		/// <summary>
		/// The Nfiq value is kept per NVersion, so both get and set take the version alongside the
		/// record handle. That extra key is why the managed side exposes a pair of methods instead
		/// of a property.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int NFRecordGetNfiq(HNObject hRecord, NVersion version, out byte value);

		#endregion

		#region NFRecordSetNfiq

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetNfiq(HNObject hRecord, NVersion version, byte value);

		#endregion

		#region NFRecordGetG

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetG(HNObject hRecord, out byte value);

		#endregion

		#region NFRecordSetG

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetG(HNObject hRecord, byte value);

		#endregion

		#region NFRecordGetCbeffProductType

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetCbeffProductType(HNObject hRecord, out ushort value);

		#endregion

		#region NFRecordSetCbeffProductType

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetCbeffProductType(HNObject hRecord, ushort value);

		#endregion

		#region NFRecordGetRidgeCountsType

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetRidgeCountsType(HNObject hRecord, out NFRidgeCountsType value);

		#endregion

		#region NFRecordSetRidgeCountsType

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetRidgeCountsType(HNObject hRecord, NFRidgeCountsType value);

		#endregion

		#region NFRecordGetMinutiaFormat

		[DllImport("NBiometrics")]
		private static extern int NFRecordGetMinutiaFormat(HNObject hRecord, out NFMinutiaFormat value);

		#endregion

		#region NFRecordSetMinutiaFormat

		[DllImport("NBiometrics")]
		private static extern int NFRecordSetMinutiaFormat(HNObject hRecord, NFMinutiaFormat value);

		#endregion

		#endregion

		/// <summary>
		/// Limits published for callers. Finger and palm records have separate bounds, and the palm
		/// bound is the larger in every pair, for example 255 against 65535 minutiae and 2047
		/// against 16383 for dimensions.
		/// </summary>
		public const ushort Resolution = 500;
		public const ushort MaxFingerDimension = 2047;
		public const int MaxFingerMinutiaCount = 255;
		public const int MaxFingerCoreCount = 15;
		public const int MaxFingerDeltaCount = 15;
		public const int MaxFingerDoubleCoreCount = 15;
		public const ushort MaxPalmDimension = 16383;
		public const int MaxPalmMinutiaCount = 65535;
		public const int MaxPalmCoreCount = 255;
		public const int MaxPalmDeltaCount = 255;
		public const int MaxPalmDoubleCoreCount = 255;
		public const int MaxPossiblePositionCount = 255;

		/// <summary>
		/// Flag bits for the uint flags arguments of the constructors and the save and size calls.
		/// The values through FlagSkipGs are each a single power of two between 65536 and 4194304,
		/// so they combine with bitwise OR.
		/// </summary>
		public const uint FlagSkipRidgeCounts = 65536;
		public const uint FlagSkipSingularPoints = 131072;
		public const uint FlagSkipBlockedOrients = 262144;
		public const uint FlagSaveBlockedOrients = 262144;
		public const uint FlagAllowOutOfBoundsFeatures = 524288;
		public const uint FlagSkipQualities = 1048576;
		public const uint FlagSkipCurvatures = 2097152;
		public const uint FlagSkipGs = 4194304;
		/// <summary>
		/// Version selectors. FlagSaveV3 equals FlagSaveV1 | FlagSaveV2 (268435456 + 536870912 =
		/// 805306368), so the three values occupy the same two bits rather than being independent
		/// flags. SaveV1 and GetSizeV1 OR FlagSaveV1 into whatever flags the caller gives.
		/// </summary>
		public const uint FlagSaveV1 = 268435456;
		public const uint FlagSaveV2 = 536870912;
		public const uint FlagSaveV3 = 805306368;

		#region Static constructor

		/// <summary>
		/// Runs once before the type is first used and registers native-to-managed mappings with
		/// NTypeMap. The record entry supplies a factory lambda that wraps a raw handle through the
		/// private constructor, so wrapping an existing handle also builds the collection wrappers.
		/// </summary>
		static NFRecord()
		{
			NTypeMap.Add(new GetObjectPlain(NFRecordTypeOf), typeof(NFRecord), new FromHandlePlain(handle => new NFRecord(handle)),
				new Type[] { typeof(NFTemplate), typeof(NBiometricTypes), typeof(NBiometricEngineTypes) });
			// The two enum types are registered with their native type getters and an empty Type
			// array. No factory is passed because enums are plain values, not handle-wrapping
			// objects.
			NTypeMap.Add(new GetObjectPlain(NFMinutiaOrderTypeOf), typeof(NFMinutiaOrder), new Type[0]);
			NTypeMap.Add(new GetObjectPlain(NFMinutiaTruncationAlgorithmTypeOf), typeof(NFMinutiaTruncationAlgorithm), new Type[0]);
		}

		#endregion

		#region Public static fields

		/// <summary>
		/// Each access goes through NObject.GetObject with the native getter delegate. Nothing is
		/// cached in this class.
		/// </summary>
		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NFRecordTypeOf, true); }
		}

		public static NType NFMinutiaOrderNativeType
		{
			get { return NObject.GetObject<NType>(NFMinutiaOrderTypeOf, true); }
		}

		public static NType NFMinutiaTruncationAlgorithmNativeType
		{
			get { return NObject.GetObject<NType>(NFMinutiaTruncationAlgorithmTypeOf, true); }
		}

		#endregion

		#region Private static methods

		/// <summary>
		/// Constructor chaining needs an expression, so these static helpers turn arguments into a
		/// native handle, and the private constructor then wraps that handle.
		/// </summary>
		private static HNObject Create(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
		{
			HNObject hHandle;
			// The status is checked before hHandle is returned to the constructor chain.
			NResult.Check(NFRecordCreateEx(isPalm, width, height, horzResolution, vertResolution, flags, out hHandle));
			return hHandle;
		}

		private static HNObject Create(NFRecord hSrcRecord, NTemplateSize dstTemplateSize, uint flags)
		{
			HNObject hHandle;
			// Reads hSrcRecord.SafeHandle directly. A null source record therefore raises
			// NullReferenceException here rather than the ArgumentNullException the NBuffer
			// overloads throw.
			NResult.Check(NFRecordCreateFromNFRecord(hSrcRecord.SafeHandle, dstTemplateSize, flags, out hHandle));
			return hHandle;
		}

		/// <summary>
		/// Path for constructors that do not ask for the size. The size is still computed and then
		/// discarded, so the overflow check and handle cleanup below still apply.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint flags)
		{
			int size;
			return Create(buffer, flags, out size);
		}

		private static HNObject Create(NBuffer buffer, uint flags, out int size)
		{
			// A null NBuffer is rejected in managed code before any native call, so no native
			// handle exists yet that would need releasing.
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			HNObject hHandle;
			UIntPtr pSize;
			NResult.Check(NFRecordCreateFromMemoryN(buffer.SafeHandle, flags, out pSize, out hHandle));
			try
			{
				// Narrows the native size to int. The checked cast throws OverflowException for
				// any value above int.MaxValue, for example 3000000000 bytes, instead of wrapping
				// to a negative number.
				size = checked((int)(uint)pSize);
			}
			catch
			{
				// The native record already exists at this point, so an overflow would otherwise
				// leave its handle with no owner. Disposing it before the bare rethrow releases
				// it, and the caller sees the original exception.
				hHandle.Dispose();
				throw;
			}
			return hHandle;
		}

		/// <summary>
		/// Byte-array path: it always parses with flags 0 and ignores the reported size. Callers
		/// who need flags or the size must use the NBuffer constructors.
		/// </summary>
		private static HNObject Create(byte[] buffer)
		{
			HNObject hHandle;
			UIntPtr pSize;
			// A null array is passed to native code with length 0 rather than rejected here, and
			// whatever status comes back goes to NResult.Check. The uint cast of the length is
			// exact because array lengths are never negative.
			NResult.Check(NFRecordCreateFromMemory(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), 0, out pSize, out hHandle));
			try
			{
				return hHandle;
			}
			catch
			{
				hHandle.Dispose();
				throw;
			}
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Passes every argument through unchanged. It then narrows the native size with the same
		/// checked conversion as Create, so a bound above int.MaxValue throws OverflowException.
		/// </summary>
		public static int GetMaxSize(int version, bool isPalm, NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight)
		{
			UIntPtr pSize;
			NResult.Check(NFRecordGetMaxSize(version, isPalm, minutiaFormat, minutiaCount, ridgeCountsType, coreCount, deltaCount, doubleCoreCount, boWidth, boHeight, out pSize));
			return checked((int)(uint)pSize);
		}

		/// <summary>
		/// Shorthand with version 0, isPalm false, and boWidth and boHeight both 0. For example,
		/// GetMaxSize(format, 40, type, 1, 2, 0) forwards (0, false, format, 40, type, 1, 2, 0, 0,
		/// 0).
		/// </summary>
		public static int GetMaxSize(NFMinutiaFormat minutiaFormat, int minutiaCount, NFRidgeCountsType ridgeCountsType, int coreCount, int deltaCount, int doubleCoreCount)
		{
			return GetMaxSize(0, false, minutiaFormat, minutiaCount, ridgeCountsType, coreCount, deltaCount, doubleCoreCount, 0, 0);
		}

		/// <summary>
		/// Version 1 shorthand that fills boWidth and boHeight with 0 and routes through the longer
		/// GetMaxSizeV1.
		/// </summary>
		public static int GetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount, int coreCount, int deltaCount, int doubleCoreCount)
		{
			return GetMaxSizeV1(minutiaFormat, minutiaCount, coreCount, deltaCount, doubleCoreCount, 0, 0);
		}

		/// <summary>
		/// Fixes version 1, isPalm false and NFRidgeCountsType.None. A ridge counts choice cannot
		/// be requested for this version through this overload.
		/// </summary>
		public static int GetMaxSizeV1(NFMinutiaFormat minutiaFormat, int minutiaCount, int coreCount, int deltaCount, int doubleCoreCount, int boWidth, int boHeight)
		{
			return GetMaxSize(1, false, minutiaFormat, minutiaCount, NFRidgeCountsType.None, coreCount, deltaCount, doubleCoreCount, boWidth, boHeight);
		}

		/// <summary>
		/// Validates serialized bytes without creating a record. No value comes back, so success
		/// shows only as a passing status. A null array goes through with length 0, as in Create.
		/// </summary>
		public static void Check(byte[] buffer)
		{
			NResult.Check(NFRecordCheck(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length))));
		}

		/// <summary>
		/// Unlike the byte-array form, which forwards null, this form rejects null with
		/// ArgumentNullException before the native call.
		/// </summary>
		public static void Check(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			NResult.Check(NFRecordCheckN(buffer.SafeHandle));
		}

		/// <summary>
		/// Returns the size read from the buffer, narrowed with the checked int conversion used
		/// elsewhere, so a value above int.MaxValue throws OverflowException.
		/// </summary>
		public static int GetSize(byte[] buffer)
		{
			UIntPtr pSize;
			NResult.Check(NFRecordGetSizeMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out pSize));
			return checked((int)(uint)pSize);
		}

		public static int GetSize(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			UIntPtr pSize;
			NResult.Check(NFRecordGetSizeMemN(buffer.SafeHandle, out pSize));
			return checked((int)(uint)pSize);
		}

		/// <summary>
		/// The header getters from here on come in byte-array and NBuffer pairs with the same null
		/// handling as Check: arrays forward null with length 0, and NBuffers throw
		/// ArgumentNullException. Each pair reads one value from serialized bytes without building
		/// an NFRecord, which suits callers that need only one field.
		/// </summary>
		public static ushort GetWidth(byte[] buffer)
		{
			ushort value;
			NResult.Check(NFRecordGetWidthMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static ushort GetWidth(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			ushort value;
			NResult.Check(NFRecordGetWidthMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static ushort GetHeight(byte[] buffer)
		{
			ushort value;
			NResult.Check(NFRecordGetHeightMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static ushort GetHeight(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			ushort value;
			NResult.Check(NFRecordGetHeightMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static ushort GetHorzResolution(byte[] buffer)
		{
			ushort value;
			NResult.Check(NFRecordGetHorzResolutionMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static ushort GetHorzResolution(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			ushort value;
			NResult.Check(NFRecordGetHorzResolutionMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static ushort GetVertResolution(byte[] buffer)
		{
			ushort value;
			NResult.Check(NFRecordGetVertResolutionMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static ushort GetVertResolution(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			ushort value;
			NResult.Check(NFRecordGetVertResolutionMemN(buffer.SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// Position, impression type and pattern class come back as enum values written directly by
		/// the native call through the out parameter.
		/// </summary>
		public static NFPosition GetPosition(byte[] buffer)
		{
			NFPosition value;
			NResult.Check(NFRecordGetPositionMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static NFPosition GetPosition(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			NFPosition value;
			NResult.Check(NFRecordGetPositionMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static NFImpressionType GetImpressionType(byte[] buffer)
		{
			NFImpressionType value;
			NResult.Check(NFRecordGetImpressionTypeMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static NFImpressionType GetImpressionType(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			NFImpressionType value;
			NResult.Check(NFRecordGetImpressionTypeMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static NFPatternClass GetPatternClass(byte[] buffer)
		{
			NFPatternClass value;
			NResult.Check(NFRecordGetPatternClassMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static NFPatternClass GetPatternClass(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			NFPatternClass value;
			NResult.Check(NFRecordGetPatternClassMemN(buffer.SafeHandle, out value));
			return value;
		}

		public static byte GetQuality(byte[] buffer)
		{
			byte value;
			NResult.Check(NFRecordGetQualityMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static byte GetQuality(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			byte value;
			NResult.Check(NFRecordGetQualityMemN(buffer.SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// Same pair pattern for the value behind G: the wrapper returns the byte that the native
		/// call writes and does nothing else with it.
		/// </summary>
		public static byte GetG(byte[] buffer)
		{
			byte value;
			NResult.Check(NFRecordGetGMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static byte GetG(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			byte value;
			NResult.Check(NFRecordGetGMemN(buffer.SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// The product type is returned as a raw ushort with no managed interpretation.
		/// </summary>
		public static ushort GetCbeffProductType(byte[] buffer)
		{
			ushort value;
			NResult.Check(NFRecordGetCbeffProductTypeMem(buffer, new UIntPtr((uint)(buffer == null ? 0 : buffer.Length)), out value));
			return value;
		}

		public static ushort GetCbeffProductType(NBuffer buffer)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			ushort value;
			NResult.Check(NFRecordGetCbeffProductTypeMemN(buffer.SafeHandle, out value));
			return value;
		}
		#endregion

		#region Public constructors

		/// <summary>
		/// Every public constructor ends here, and so does NTypeMap's factory lambda when it wraps
		/// an existing handle. It hands the handle to NObject and then builds the collection
		/// wrappers over this record.
		/// </summary>
		private NFRecord(HNObject handle)
			: base(handle)
		{
			_minutiae = new MinutiaCollection(this);
			// The neighbors wrapper receives _minutiae, so _minutiae must be assigned on the line
			// before. Swapping the two lines would pass null to MinutiaNeighborsCollection.
			_minutiaeNeighbors = new MinutiaNeighborsCollection(this, _minutiae);
			_cores = new CoreCollection(this);
			_deltas = new DeltaCollection(this);
			_doubleCores = new DoubleCoreCollection(this);
			_possiblePositions = new PossiblePositionCollection(this);
			_qualityBlocks = new QualityBlockCollection(this);
		}

		/// <summary>
		/// Finger record with flags 0. For example, new NFRecord(400, 500, 500, 500) is the same as
		/// new NFRecord(false, 400, 500, 500, 500, 0).
		/// </summary>
		public NFRecord(ushort width, ushort height, ushort horzResolution, ushort vertResolution)
			: this(false, width, height, horzResolution, vertResolution, 0)
		{
		}

		public NFRecord(ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
			: this(false, width, height, horzResolution, vertResolution, flags)
		{
		}

		public NFRecord(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution)
			: this(isPalm, width, height, horzResolution, vertResolution, 0)
		{
		}

		/// <summary>
		/// All dimension overloads end here. Create runs inside the constructor initializer, so its
		/// status check happens before any collection wrapper is built.
		/// </summary>
		public NFRecord(bool isPalm, ushort width, ushort height, ushort horzResolution, ushort vertResolution, uint flags)
			: this(Create(isPalm, width, height, horzResolution, vertResolution, flags))
		{
		}

		/// <summary>
		/// Byte-array constructor: it offers no flags and no size output, as described at the
		/// byte-array Create.
		/// </summary>
		public NFRecord(byte[] buffer)
			: this(Create(buffer))
		{
		}

		public NFRecord(NBuffer buffer)
			: this(Create(buffer, 0))
		{
		}

		public NFRecord(NBuffer buffer, uint flags)
			: this(Create(buffer, flags))
		{
		}

		/// <summary>
		/// size receives the value produced by the NBuffer Create, already narrowed to int. On
		/// overflow that Create disposes the native handle, so no object is constructed.
		/// </summary>
		public NFRecord(NBuffer buffer, uint flags, out int size)
			: this(Create(buffer, flags, out size))
		{
		}

		/// <summary>
		/// Conversion constructor that produces a new record at templateSize from record. A null
		/// record fails with NullReferenceException inside Create.
		/// </summary>
		public NFRecord(NFRecord record, NTemplateSize templateSize)
			: this(Create(record, templateSize, 0))
		{
		}

		public NFRecord(NFRecord record, NTemplateSize templateSize, uint flags)
			: this(Create(record, templateSize, flags))
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The V1 size and save helpers OR FlagSaveV1 into the caller's flags and defer to the
		/// inherited GetSize and Save. For example, GetSizeV1(FlagSkipQualities) calls
		/// GetSize(268435456 | 1048576), which is GetSize(269484032).
		/// </summary>
		public int GetSizeV1(uint flags)
		{
			return GetSize(FlagSaveV1 | flags);
		}

		public int GetSizeV1()
		{
			return GetSizeV1(0);
		}

		/// <summary>
		/// Writes into a caller-supplied NBuffer with flags 0 and returns the int that the
		/// inherited Save(NBuffer, uint) gives back.
		/// </summary>
		public int SaveV1(NBuffer buffer)
		{
			return SaveV1(buffer, 0);
		}

		public int SaveV1(NBuffer buffer, uint flags)
		{
			return Save(buffer, FlagSaveV1 | flags);
		}

		/// <summary>
		/// Allocating forms: they return the NBuffer that the inherited Save(uint) produces with
		/// FlagSaveV1 set.
		/// </summary>
		public NBuffer SaveV1(uint flags)
		{
			return Save(FlagSaveV1 | flags);
		}

		public NBuffer SaveV1()
		{
			return SaveV1(0);
		}

		/// <summary>
		/// Reorders the native minutia list in place. An index taken from Minutiae or
		/// MinutiaeNeighbors before the sort can refer to a different minutia afterward.
		/// </summary>
		public void SortMinutiae(NFMinutiaOrder order)
		{
			NResult.Check(NFRecordSortMinutiae(SafeHandle, order));
		}

		/// <summary>
		/// The truncation calls may remove minutiae natively, so Minutiae.Count and any stored
		/// indices can change after them. This overload takes a quality threshold as well as
		/// maxCount.
		/// </summary>
		public void TruncateMinutiaeByQuality(byte threshold, int maxCount)
		{
			NResult.Check(NFRecordTruncateMinutiaeByQuality(SafeHandle, threshold, maxCount));
		}

		/// <summary>
		/// Count-only truncation: the native side picks which minutiae to keep.
		/// </summary>
		public void TruncateMinutiae(int maxCount)
		{
			NResult.Check(NFRecordTruncateMinutiae(SafeHandle, maxCount));
		}

		public void TruncateMinutiae(NFMinutiaTruncationAlgorithm minutiaeTruncation, int maxCount)
		{
			NResult.Check(NFRecordTruncateMinutiaeEx(SafeHandle, minutiaeTruncation, maxCount));
		}

		/// <summary>
		/// Passes the rectangle to native code with no managed range check. Negative or oversized
		/// values are judged only by the native status.
		/// </summary>
		public void CropArea(int x, int y, int width, int height)
		{
			NResult.Check(NFRecordCropArea(SafeHandle, x, y, width, height));
		}
		#endregion

		#region Public properties

		/// <summary>
		/// The properties from here on have no managed backing field. Each get and set is a native
		/// call on SafeHandle, so repeated reads cross into native code every time and see changes
		/// made by any other method.
		/// </summary>
		public bool RequiresUpdate
		{
			get
			{
				bool value;
				NResult.Check(NFRecordGetRequiresUpdate(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetRequiresUpdate(SafeHandle, value));
			}
		}
		/// <summary>
		/// Width, Height and both resolutions are read-only here. They are fixed when the record is
		/// created and come back as ushort.
		/// </summary>
		public ushort Width
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetWidth(SafeHandle, out value));
				return value;
			}
		}
		public ushort Height
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetHeight(SafeHandle, out value));
				return value;
			}
		}
		public ushort HorzResolution
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetHorzResolution(SafeHandle, out value));
				return value;
			}
		}
		public ushort VertResolution
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetVertResolution(SafeHandle, out value));
				return value;
			}
		}
		/// <summary>
		/// Read-write position. The static GetPosition overloads read a position from serialized
		/// bytes without a record.
		/// </summary>
		public NFPosition Position
		{
			get
			{
				NFPosition value;
				NResult.Check(NFRecordGetPosition(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetPosition(SafeHandle, value));
			}
		}
		public NFImpressionType ImpressionType
		{
			get
			{
				NFImpressionType value;
				NResult.Check(NFRecordGetImpressionType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetImpressionType(SafeHandle, value));
			}
		}
		public NFPatternClass PatternClass
		{
			get
			{
				NFPatternClass value;
				NResult.Check(NFRecordGetPatternClass(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetPatternClass(SafeHandle, value));
			}
		}
		public byte Quality
		{
			get
			{
				byte value;
				NResult.Check(NFRecordGetQuality(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetQuality(SafeHandle, value));
			}
		}
		/// <summary>
		/// The version argument selects which stored value is read. SetNfiq is the matching write,
		/// keyed by the same NVersion.
		/// </summary>
		public byte GetNfiq(NVersion version)
		{
			byte value;
			NResult.Check(NFRecordGetNfiq(SafeHandle, version, out value));
			return value;
		}
		public void SetNfiq(NVersion version, byte value)
		{
			NResult.Check(NFRecordSetNfiq(SafeHandle, version, value));
		}
		/// <summary>
		/// Read-write wrapper over the native G getter and setter, passing one byte in each
		/// direction.
		/// </summary>
		public byte G
		{
			get
			{
				byte value;
				NResult.Check(NFRecordGetG(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetG(SafeHandle, value));
			}
		}
		public ushort CbeffProductType
		{
			get
			{
				ushort value;
				NResult.Check(NFRecordGetCbeffProductType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetCbeffProductType(SafeHandle, value));
			}
		}
		/// <summary>
		/// RidgeCountsType and MinutiaFormat are settable, and both are also inputs to GetMaxSize
		/// when sizing a serialized record.
		/// </summary>
		public NFRidgeCountsType RidgeCountsType
		{
			get
			{
				NFRidgeCountsType value;
				NResult.Check(NFRecordGetRidgeCountsType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetRidgeCountsType(SafeHandle, value));
			}
		}
		public NFMinutiaFormat MinutiaFormat
		{
			get
			{
				NFMinutiaFormat value;
				NResult.Check(NFRecordGetMinutiaFormat(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NFRecordSetMinutiaFormat(SafeHandle, value));
			}
		}

		/// <summary>
		/// Readonly fields assigned once in the private constructor, so every access returns the
		/// same wrapper instance for this record.
		/// </summary>
		private readonly MinutiaCollection _minutiae;
		public MinutiaCollection Minutiae { get { return _minutiae; } }

		private readonly MinutiaNeighborsCollection _minutiaeNeighbors;
		public MinutiaNeighborsCollection MinutiaeNeighbors { get { return _minutiaeNeighbors; } }

		private readonly CoreCollection _cores;
		public CoreCollection Cores { get { return _cores; } }

		private readonly DeltaCollection _deltas;
		public DeltaCollection Deltas { get { return _deltas; } }

		private readonly DoubleCoreCollection _doubleCores;
		public DoubleCoreCollection DoubleCores { get { return _doubleCores; } }

		private readonly PossiblePositionCollection _possiblePositions;
		public PossiblePositionCollection PossiblePositions { get { return _possiblePositions; } }

		private readonly QualityBlockCollection _qualityBlocks;
		public QualityBlockCollection QualityBlocks { get { return _qualityBlocks; } }

		#endregion

		#region Public classes

		/// <summary>
		/// Adapts the native minutia list to StructCollection by overriding its native hooks.
		/// NFMinutia structs travel by out for reads and by ref for writes. Hooks that throw
		/// NotSupportedException mark operations with no native counterpart here: plain Add, bulk
		/// get into a caller array, remove by value, RemoveRange and change notifications.
		/// </summary>
		public sealed class MinutiaCollection : StructCollection<NFMinutia>
		{
			#region Native methods

			#region NFRecordGetMinutiaCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutiaCount(HNObject hRecord, out int value);

			#endregion

			#region NFRecordGetMinutiaCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutiaCapacity(HNObject hRecord, out int value);

			#endregion

			#region NFRecordSetMinutiaCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetMinutiaCapacity(HNObject hRecord, int value);

			#endregion

			#region NFRecordGetMinutia

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutia(HNObject hRecord, int index, out NFMinutia value);

			#endregion

			#region NFRecordGetMinutiae

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutiae(HNObject hRecord, out IntPtr arMinutiae, out int valueLength);

			#endregion

			#region NFRecordSetMinutia

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetMinutia(HNObject hRecord, int index, [In] ref NFMinutia value);

			#endregion

			#region NFRecordAddMinutiaEx

			[DllImport("NBiometrics")]
			private static extern int NFRecordAddMinutiaEx(HNObject hRecord, [In] ref NFMinutia value, out int index);

			#endregion

			#region NFRecordInsertMinutia

			[DllImport("NBiometrics")]
			private static extern int NFRecordInsertMinutia(HNObject hRecord, int index, [In] ref NFMinutia value);

			#endregion

			#region NFRecordRemoveMinutiaAt

			[DllImport("NBiometrics")]
			private static extern int NFRecordRemoveMinutiaAt(HNObject hRecord, int index);

			#endregion

			#region NFRecordClearMinutiae

			[DllImport("NBiometrics")]
			private static extern int NFRecordClearMinutiae(HNObject hRecord);

			#endregion

			#endregion

			/// <summary>
			/// Internal, so only NFRecord builds these collections, each bound to the owner it
			/// passes to the base.
			/// </summary>
			internal MinutiaCollection(NFRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Single-element read by position. The native call fills the struct through the out
			/// parameter.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out NFMinutia value)
			{
				return NFRecordGetMinutia(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Bulk read: native code returns a pointer and a count through out parameters. The
			/// SupportsGetAllOut and SupportsGetAll overrides below report that this variant is the
			/// available one.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				return NFRecordGetMinutiae(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NFMinutia value)
			{
				return NFRecordSetMinutia(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref NFMinutia value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Adds go through this hook, which also returns the index where the native side placed
			/// the minutia. SupportsAddWithOutIndex reports this to the base.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref NFMinutia value, out int index)
			{
				return NFRecordAddMinutiaEx(handle, ref value, out index);
			}

			/// <summary>
			/// Insert at a position, shifting later minutiae. Indices held for those later minutiae
			/// then point one slot early.
			/// </summary>
			protected override int InsertNative(HNObject handle, int index, ref NFMinutia value)
			{
				return NFRecordInsertMinutia(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NFMinutia value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFRecordGetMinutiaCount(handle, out value);
			}

			/// <summary>
			/// Capacity can be both read and set, which lets callers reserve native storage before
			/// many adds.
			/// </summary>
			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NFRecordGetMinutiaCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NFRecordSetMinutiaCapacity(handle, value);
			}

			/// <summary>
			/// Removal is by index only, because RemoveWithOutIndexNative throws and removing by
			/// value has no native path.
			/// </summary>
			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFRecordRemoveMinutiaAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Clears the native minutia list. Per-minutia neighbor lists are reached only through
			/// minutia indices, so no index stays valid afterward.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return NFRecordClearMinutiae(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Neighbors have two levels: baseIndex selects a minutia in the MinutiaCollection passed
		/// to the base, and index selects a neighbor of that minutia. Only count, get, bulk get and
		/// set reach native code. Every hook that adds, inserts, removes, clears or changes
		/// capacity throws NotSupportedException, so neighbor lists cannot be resized through this
		/// class.
		/// </summary>
		public sealed class MinutiaNeighborsCollection : StructArrayCollection<NFMinutiaNeighbor, NFMinutia>
		{
			#region Native methods

			#region NFRecordGetMinutiaNeighborCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutiaNeighborCount(HNObject hRecord, int minutiaIndex, out int value);

			#endregion

			#region NFRecordGetMinutiaNeighbor

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutiaNeighbor(HNObject hRecord, int minutiaIndex, int index, out NFMinutiaNeighbor value);

			#endregion

			#region NFRecordGetMinutiaNeighbors

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetMinutiaNeighbors(HNObject hRecord, int minutiaIndex, out IntPtr arMinutiaNeighbors, out int valueCount);

			#endregion

			#region NFRecordSetMinutiaNeighbor

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetMinutiaNeighbor(HNObject hRecord, int minutiaIndex, int index, [In] ref NFMinutiaNeighbor value);

			#endregion

			#endregion

			/// <summary>
			/// The minutia collection is passed to the base alongside the owner. The private
			/// NFRecord constructor supplies it.
			/// </summary>
			internal MinutiaNeighborsCollection(NFRecord owner, MinutiaCollection minutiaCollection)
				: base(owner, minutiaCollection)
			{
			}

			/// <summary>
			/// For example, GetNative(h, 3, 0, out v) reads neighbor 0 of minutia 3.
			/// </summary>
			protected override int GetNative(HNObject handle, int baseIndex, int index, out NFMinutiaNeighbor value)
			{
				return NFRecordGetMinutiaNeighbor(handle, baseIndex, index, out value);
			}

			protected override int GetAllNative(HNObject handle, int baseIndex, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Bulk read of one minutia's neighbors, returned as a pointer and count for the
			/// minutia at baseIndex.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, int baseIndex, out IntPtr arValues, out int valueCount)
			{
				return NFRecordGetMinutiaNeighbors(handle, baseIndex, out arValues, out valueCount);
			}

			/// <summary>
			/// Overwrites an existing neighbor slot. This is the only write path, since adding or
			/// inserting neighbors is unsupported.
			/// </summary>
			protected override int SetNative(HNObject handle, int baseIndex, int index, ref NFMinutiaNeighbor value)
			{
				return NFRecordSetMinutiaNeighbor(handle, baseIndex, index, ref value);
			}

			protected override int AddNative(HNObject handle, int baseIndex, ref NFMinutiaNeighbor value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, int baseIndex, ref NFMinutiaNeighbor value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int InsertNative(HNObject handle, int baseIndex, int index, ref NFMinutiaNeighbor value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, int baseIndex, ref NFMinutiaNeighbor value, out int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Count is per minutia, so each minutia can report a different number of neighbors.
			/// </summary>
			protected override int GetCountNative(HNObject handle, int baseIndex, out int value)
			{
				return NFRecordGetMinutiaNeighborCount(handle, baseIndex, out value);
			}

			protected override int GetCapacityNative(HNObject handle, int baseIndex, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int baseIndex, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int baseIndex, int index)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveRangeNative(HNObject handle, int baseIndex, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle, int baseIndex)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// There is no SupportsAddWithOutIndex override here, because no add hook in this class
			/// has a native call.
			/// </summary>
			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Core list wrapper with the same shape as MinutiaCollection. Get, bulk get, set, add with
		/// index, insert, remove at, clear and capacity map to native calls, and every other hook
		/// throws NotSupportedException.
		/// </summary>
		public sealed class CoreCollection : StructCollection<NFCore>
		{
			#region Native methods

			#region NFRecordGetCoreCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetCoreCount(HNObject hRecord, out int value);

			#endregion

			#region NFRecordGetCoreCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetCoreCapacity(HNObject hRecord, out int value);

			#endregion

			#region NFRecordSetCoreCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetCoreCapacity(HNObject hRecord, int value);

			#endregion

			#region NFRecordGetCore

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetCore(HNObject hRecord, int index, out NFCore value);

			#endregion

			#region NFRecordGetCores

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetCores(HNObject hRecord, out IntPtr parCores, out int valueLength);

			#endregion

			#region NFRecordSetCore

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetCore(HNObject hRecord, int index, [In] ref NFCore value);

			#endregion

			#region NFRecordAddCoreEx

			[DllImport("NBiometrics")]
			private static extern int NFRecordAddCoreEx(HNObject hRecord, [In] ref NFCore value, out int index);

			#endregion

			#region NFRecordInsertCore

			[DllImport("NBiometrics")]
			private static extern int NFRecordInsertCore(HNObject hRecord, int index, [In] ref NFCore value);

			#endregion

			#region NFRecordRemoveCoreAt

			[DllImport("NBiometrics")]
			private static extern int NFRecordRemoveCoreAt(HNObject hRecord, int index);

			#endregion

			#region NFRecordClearCores

			[DllImport("NBiometrics")]
			private static extern int NFRecordClearCores(HNObject hRecord);

			#endregion

			#endregion

			internal CoreCollection(NFRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NFCore value)
			{
				return NFRecordGetCore(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// Bulk read returns the native pointer and count through out parameters.
				return NFRecordGetCores(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NFCore value)
			{
				return NFRecordSetCore(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref NFCore value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref NFCore value, out int index)
			{
				// The add reports the index where the native side placed the new core.
				return NFRecordAddCoreEx(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref NFCore value)
			{
				return NFRecordInsertCore(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NFCore value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFRecordGetCoreCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NFRecordGetCoreCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NFRecordSetCoreCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFRecordRemoveCoreAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NFRecordClearCores(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Delta list wrapper with the same hook pattern as the core collection, including capacity
		/// get and set.
		/// </summary>
		public sealed class DeltaCollection : StructCollection<NFDelta>
		{
			#region Native methods

			#region NFRecordGetDeltaCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDeltaCount(HNObject hRecord, out int value);

			#endregion

			#region NFRecordGetDeltaCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDeltaCapacity(HNObject hRecord, out int pValue);

			#endregion

			#region NFRecordSetDeltaCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetDeltaCapacity(HNObject hRecord, int value);

			#endregion

			#region NFRecordGetDelta

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDelta(HNObject hRecord, int index, out NFDelta value);

			#endregion

			#region NFRecordGetDeltas

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDeltas(HNObject hRecord, out IntPtr arDeltas, out int valueCount);

			#endregion

			#region NFRecordSetDelta

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetDelta(HNObject hRecord, int index, [In] ref NFDelta value);

			#endregion

			#region NFRecordAddDeltaEx

			[DllImport("NBiometrics")]
			private static extern int NFRecordAddDeltaEx(HNObject hRecord, [In] ref NFDelta value, out int index);

			#endregion

			#region NFRecordInsertDelta

			[DllImport("NBiometrics")]
			private static extern int NFRecordInsertDelta(HNObject hRecord, int index, [In] ref NFDelta value);

			#endregion

			#region NFRecordRemoveDeltaAt

			[DllImport("NBiometrics")]
			private static extern int NFRecordRemoveDeltaAt(HNObject hRecord, int index);

			#endregion

			#region NFRecordClearDeltas

			[DllImport("NBiometrics")]
			private static extern int NFRecordClearDeltas(HNObject hRecord);

			#endregion

			#endregion

			internal DeltaCollection(NFRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NFDelta value)
			{
				return NFRecordGetDelta(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// Bulk read of deltas as a pointer and count.
				return NFRecordGetDeltas(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NFDelta value)
			{
				return NFRecordSetDelta(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref NFDelta value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref NFDelta value, out int index)
			{
				// The add reports the new delta's index through the out parameter.
				return NFRecordAddDeltaEx(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref NFDelta value)
			{
				return NFRecordInsertDelta(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NFDelta value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFRecordGetDeltaCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NFRecordGetDeltaCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NFRecordSetDeltaCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFRecordRemoveDeltaAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NFRecordClearDeltas(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Double core list wrapper with the same hook pattern as the core and delta collections.
		/// </summary>
		public sealed class DoubleCoreCollection : StructCollection<NFDoubleCore>
		{
			#region Native methods

			#region NFRecordGetDoubleCoreCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDoubleCoreCount(HNObject hRecord, out int value);

			#endregion

			#region NFRecordGetDoubleCoreCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDoubleCoreCapacity(HNObject hRecord, out int pValue);

			#endregion

			#region NFRecordSetDoubleCoreCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetDoubleCoreCapacity(HNObject hRecord, int value);

			#endregion

			#region NFRecordGetDoubleCore

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDoubleCore(HNObject hRecord, int index, out NFDoubleCore value);

			#endregion

			#region NFRecordGetDoubleCores

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetDoubleCores(HNObject hRecord, out IntPtr arDoubleCores, out int valueCount);

			#endregion

			#region NFRecordSetDoubleCore

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetDoubleCore(HNObject hRecord, int index, [In] ref NFDoubleCore value);

			#endregion

			#region NFRecordAddDoubleCoreEx

			[DllImport("NBiometrics")]
			private static extern int NFRecordAddDoubleCoreEx(HNObject hRecord, [In] ref NFDoubleCore value, out int index);

			#endregion

			#region NFRecordInsertDoubleCore

			[DllImport("NBiometrics")]
			private static extern int NFRecordInsertDoubleCore(HNObject hRecord, int index, [In] ref NFDoubleCore value);

			#endregion

			#region NFRecordRemoveDoubleCoreAt

			[DllImport("NBiometrics")]
			private static extern int NFRecordRemoveDoubleCoreAt(HNObject hRecord, int index);

			#endregion

			#region NFRecordClearDoubleCores

			[DllImport("NBiometrics")]
			private static extern int NFRecordClearDoubleCores(HNObject hRecord);

			#endregion

			#endregion

			internal DoubleCoreCollection(NFRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NFDoubleCore value)
			{
				return NFRecordGetDoubleCore(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// Bulk read of double cores as a pointer and count.
				return NFRecordGetDoubleCores(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NFDoubleCore value)
			{
				return NFRecordSetDoubleCore(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref NFDoubleCore value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref NFDoubleCore value, out int index)
			{
				// The add reports the new double core's index through the out parameter.
				return NFRecordAddDoubleCoreEx(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref NFDoubleCore value)
			{
				return NFRecordInsertDoubleCore(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NFDoubleCore value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFRecordGetDoubleCoreCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NFRecordGetDoubleCoreCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NFRecordSetDoubleCoreCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFRecordRemoveDoubleCoreAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NFRecordClearDoubleCores(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Possible positions use ValueTypeCollection, so NFPosition values go to native code by
		/// value rather than by ref. Unlike the struct collections, capacity cannot be read or set:
		/// both capacity hooks throw NotSupportedException.
		/// </summary>
		public sealed class PossiblePositionCollection : ValueTypeCollection<NFPosition>
		{
			#region Native methods

			#region NFRecordGetPossiblePositionCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetPossiblePositionCount(HNObject hRecord, out int value);

			#endregion

			#region NFRecordGetPossiblePosition

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetPossiblePosition(HNObject hRecord, int index, out NFPosition value);

			#endregion

			#region NFRecordGetPossiblePositionsEx

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetPossiblePositionsEx(HNObject hRecord, out IntPtr arValues, out int valueCount);

			#endregion

			#region NFRecordSetPossiblePosition

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetPossiblePosition(HNObject hRecord, int index, NFPosition value);

			#endregion

			#region NFRecordAddPossiblePositionEx

			[DllImport("NBiometrics")]
			private static extern int NFRecordAddPossiblePositionEx(HNObject hRecord, NFPosition value, out int index);

			#endregion

			#region NFRecordInsertPossiblePosition

			[DllImport("NBiometrics")]
			private static extern int NFRecordInsertPossiblePosition(HNObject hRecord, int index, NFPosition value);

			#endregion

			#region NFRecordRemovePossiblePositionAt

			[DllImport("NBiometrics")]
			private static extern int NFRecordRemovePossiblePositionAt(HNObject hRecord, int index);

			#endregion

			#region NFRecordClearPossiblePositions

			[DllImport("NBiometrics")]
			private static extern int NFRecordClearPossiblePositions(HNObject hRecord);

			#endregion

			#endregion

			internal PossiblePositionCollection(NFRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NFPosition value)
			{
				return NFRecordGetPossiblePosition(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// Bulk read through the Ex native function, which returns a pointer and a count
				// through out parameters.
				return NFRecordGetPossiblePositionsEx(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, NFPosition value)
			{
				// Replaces the position at index, passing the enum value directly.
				return NFRecordSetPossiblePosition(handle, index, value);
			}

			protected override int AddNative(HNObject handle, NFPosition value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// The add returns the new index through the out parameter. No managed check against
			/// NFRecord.MaxPossiblePositionCount is made here.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, NFPosition value, out int index)
			{
				return NFRecordAddPossiblePositionEx(handle, value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, NFPosition value)
			{
				return NFRecordInsertPossiblePosition(handle, index, value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, NFPosition value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFRecordGetPossiblePositionCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				// Removal is by index only. Removing by value throws NotSupportedException.
				return NFRecordRemovePossiblePositionAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NFRecordClearPossiblePositions(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		/// <summary>
		/// Quality block list wrapper over NBiometricQualityBlock structs, shaped like the core and
		/// delta collections, with capacity get and set supported.
		/// </summary>
		public sealed class QualityBlockCollection : StructCollection<NBiometricQualityBlock>
		{
			#region Native methods

			#region NFRecordGetQualityBlockCount

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetQualityBlockCount(HNObject hRecord, out int value);

			#endregion

			#region NFRecordGetQualityBlockCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetQualityBlockCapacity(HNObject hRecord, out int value);

			#endregion

			#region NFRecordSetQualityBlockCapacity

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetQualityBlockCapacity(HNObject hRecord, int value);

			#endregion

			#region NFRecordGetQualityBlocks

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetQualityBlocks(HNObject hRecord, out IntPtr arValues, out int valueCount);

			#endregion

			#region NFRecordGetQualityBlock

			[DllImport("NBiometrics")]
			private static extern int NFRecordGetQualityBlock(HNObject hRecord, int index, out NBiometricQualityBlock value);

			#endregion

			#region NFRecordSetQualityBlock

			[DllImport("NBiometrics")]
			private static extern int NFRecordSetQualityBlock(HNObject hRecord, int index, [In] ref NBiometricQualityBlock value);

			#endregion

			#region NFRecordAddQualityBlock

			[DllImport("NBiometrics")]
			private static extern int NFRecordAddQualityBlock(HNObject hRecord, [In] ref NBiometricQualityBlock value, out int index);

			#endregion

			#region NFRecordInsertQualityBlock

			[DllImport("NBiometrics")]
			private static extern int NFRecordInsertQualityBlock(HNObject hRecord, int index, [In] ref NBiometricQualityBlock value);

			#endregion

			#region NFRecordRemoveQualityBlockAt

			[DllImport("NBiometrics")]
			private static extern int NFRecordRemoveQualityBlockAt(HNObject hRecord, int index);

			#endregion

			#region NFRecordClearQualityBlocks

			[DllImport("NBiometrics")]
			private static extern int NFRecordClearQualityBlocks(HNObject hRecord);

			#endregion

			#endregion

			internal QualityBlockCollection(NFRecord owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotSupportedException();
			}

			protected override int GetNative(HNObject handle, int index, out NBiometricQualityBlock value)
			{
				return NFRecordGetQualityBlock(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotSupportedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				// Bulk read of quality blocks as a pointer and count.
				return NFRecordGetQualityBlocks(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NBiometricQualityBlock value)
			{
				return NFRecordSetQualityBlock(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref NBiometricQualityBlock value)
			{
				throw new NotSupportedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref NBiometricQualityBlock value, out int index)
			{
				// The native add for quality blocks lacks the Ex suffix used by the other
				// collections, yet it has the same out-index signature and fills the same hook.
				return NFRecordAddQualityBlock(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref NBiometricQualityBlock value)
			{
				return NFRecordInsertQualityBlock(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NBiometricQualityBlock value, out int index)
			{
				throw new NotSupportedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NFRecordGetQualityBlockCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				// Capacity reads and writes go to native storage, as in the minutia, core and
				// delta collections.
				return NFRecordGetQualityBlockCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NFRecordSetQualityBlockCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NFRecordRemoveQualityBlockAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotSupportedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				return NFRecordClearQualityBlocks(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotSupportedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

			protected override bool SupportsGetAll
			{
				get { return false; }
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}
		}

		#endregion
	}
}
