/*
 * Wraps a native record object from the NBiometrics library and exposes its header fields, data
 * buffers and child records as .NET properties. Every public constructor goes through a private
 * static Create overload. That overload calls a native factory, checks the returned status with
 * NResult.Check and hands the new handle to the private constructor, which also builds the
 * child-record collection. Each property getter and setter forwards to a paired native function on
 * SafeHandle. Optional fields are read as a value plus a hasValue flag, and are written either as
 * a ref value or as a null pointer that clears them. The static constructor registers the native
 * enum and record types with NTypeMap so that bare handles can be wrapped as CbeffRecord.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Apart from _records, the class keeps no managed copy of field values. Every read queries the
	/// native object again, so a getter called twice makes two native calls, and a value set here
	/// is seen by any later read of the same handle.
	/// </summary>
	public sealed class CbeffRecord : NExpandableObject, ICloneable
	{
		#region Nested types

		/// <summary>
		/// Presents the child records of an owning CbeffRecord as a collection. NObjectCollection
		/// supplies the list logic and calls the overrides below. Each override is a one-line
		/// forward to a native function, passing the handle it was given together with any index or
		/// child handle.
		/// </summary>
		public sealed class RecordCollection : Neurotec.Collections.ObjectModel.NObjectCollection<CbeffRecord>
		{
			#region Natives

			/// <summary>
			/// Every native here returns an int status code. The overrides return that code to the
			/// base class unchanged, so nothing in this nested class checks or throws on it.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int CbeffRecordGetRecordCount(HNObject hSubject, out int value);

			[DllImport("NBiometrics")]
			private static extern int CbeffRecordGetRecord(HNObject hSubject, int index, out HNObject hValue);

			/// <summary>
			/// Returns a pointer to an array of child handles plus their count in one call. It
			/// backs GetAllOutNative, the bulk path that SupportsGetAllOut reports as available.
			/// </summary>
			[DllImport("NBiometrics")]
			private static extern int CbeffRecordGetRecords(HNObject hSubject, out IntPtr arhValues, out int valueCount);

			[DllImport("NBiometrics")]
			private static extern int CbeffRecordSetRecord(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int CbeffRecordAddRecord(HNObject hSubject, HNObject hValue, out int index);

			[DllImport("NBiometrics")]
			private static extern int CbeffRecordInsertRecord(HNObject hSubject, int index, HNObject hValue);

			[DllImport("NBiometrics")]
			private static extern int CbeffRecordRemoveRecordAt(HNObject hSubject, int index);

			[DllImport("NBiometrics")]
			private static extern int CbeffRecordClearRecords(HNObject hSubject);

			#endregion

			#region Overrides

			#region Construction

			/// <summary>
			/// Internal, so only CbeffRecord creates it. The owner passes itself, and _records is
			/// built this way exactly once per wrapper.
			/// </summary>
			internal RecordCollection(CbeffRecord owner)
				: base(owner)
			{
			}

			#endregion

			#region Abstract members for Neurotec.Collections.ObjectModel.NObjectCollection<T>

			/// <summary>
			/// Gives the base class a way to get from any owning NObject to its child-record
			/// collection. The cast throws InvalidCastException if the object passed in is not a
			/// CbeffRecord.
			/// </summary>
			protected override Func<NObject, object> GetObjectToCollection()
			{
				return (NObject obj) => ((CbeffRecord)obj).Records;
			}

			#endregion

			#region Virtual members for Neurotec.Collections.ObjectModel.NObjectCollection<T>

			/// <summary>
			/// Fetches one child handle by position; the base class turns the handle into a
			/// CbeffRecord wrapper.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return CbeffRecordGetRecord(handle, index, out hValue);
			}

			/// <summary>
			/// Bulk counterpart of GetNative: one native call yields every child handle and the
			/// count.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return CbeffRecordGetRecords(handle, out arhValues, out valueCount);
			}

			/// <summary>
			/// Replaces the child at index with the record behind hValue.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return CbeffRecordSetRecord(handle, index, hValue);
			}

			/// <summary>
			/// Adds at the end and returns the native index through the out parameter.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return CbeffRecordAddRecord(handle, hValue, out index);
			}

			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return CbeffRecordInsertRecord(handle, index, hValue);
			}

			/// <summary>
			/// The count comes from the native side on each call, so it reflects children added
			/// through any path.
			/// </summary>
			protected override int GetCountNative(HNObject handle, out int value)
			{
				return CbeffRecordGetRecordCount(handle, out value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return CbeffRecordRemoveRecordAt(handle, index);
			}

			/// <summary>
			/// Removes every child record of the owner in one native call.
			/// </summary>
			protected override int ClearNative(HNObject handle)
			{
				return CbeffRecordClearRecords(handle);
			}

			/// <summary>
			/// Returning true here tells the base class that GetAllOutNative is implemented and may
			/// be used.
			/// </summary>
			protected override bool SupportsGetAllOut { get { return true; } }

			#endregion

			#endregion
		}
		#endregion

		#region Public constants

		/// <summary>
		/// Patron format identifiers, passed as patronFormat or headerPatronFormat to the
		/// constructors and compared with PatronFormat. The native side interprets the numbers, so
		/// changing a value changes which format is requested.
		/// </summary>
		public const UInt32 PatronFormatIncitsTCM1BiometricsA = 0x001B0001;

		public const UInt32 PatronFormatIncitsTCM1BiometricsB = 0x001B0002;

		public const UInt32 PatronFormatNistD = 0x000F0001;

		public const UInt32 PatronFormatIsoIecJtc1SC37BiometricsSimpleByteOriented = 0x01010002;

		public const UInt32 PatronFormatIsoIecJtc1SC37BiometricsPresenceByteOriented = 0x01010003;

		public const UInt32 PatronFormatIsoIecJtc1SC37BiometricsTlvEncoded = 0x01010005;

		public const UInt32 PatronFormatIsoIecJtc1SC37BiometricsComplex = 0x01010006;

		public const UInt32 PatronFormatIsoIecJtc1SC37BiometricsComplexWithAddElem = 0x0101000A;

		/// <summary>
		/// Bits for the flags arguments of the constructors and ToBerTlv. Each constant occupies
		/// its own bit, so none overlaps another when they are combined with |. The overloads
		/// without flags pass 0, which sets none of them.
		/// </summary>
		public const UInt32 FlagSkipDefaultValues = 0x00100000;

		public const UInt32 FlagTlvUseForOnCardMatching = 0x00010000;

		public const UInt32 FlagTlvAllowNonBerTlvBdbData = 0x00020000;

		public const UInt32 FlagUseConfigurationData = 0x00040000;

		/// <summary>
		/// String names for data elements, kept as constants so their exact spelling lives in one
		/// place.
		/// </summary>
		public const string PddeIsoIecJtc1SC37TlvEncodedAlgorithmReference = "AlgorithmReference";

		public const string PddeIsoIecJtc1SC37TlvEncodedReferenceDataQualifier = "ReferenceDataQualifier";

		public const string PddeIsoIecJtc1SC37TlvEncodedBiometricAlgorithmParameters = "BiometricAlgorithmParameters";

		public const string AddeIsoIecJtc1SC37TlvEncodedBiometricConfigurationData = "ConfigurationData";

		public const string PddeNistFascn = "Fascn";
		#endregion

		#region Natives

		#region Functions for CbeffIntegrityOptions type

		/// <summary>
		/// Each TypeOf function returns the native type descriptor for one enum or for the record
		/// type. The static constructor registers them with NTypeMap, and the NativeType properties
		/// read them.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffIntegrityOptionsTypeOf(out HNObject hValue);

		#endregion

		#region Functions for CbeffBiometricType type

		[DllImport("NBiometrics")]
		private static extern int CbeffBiometricTypeTypeOf(out HNObject hValue);

		#endregion

		#region Functions for CbeffBiometricSubType type

		[DllImport("NBiometrics")]
		private static extern int CbeffBiometricSubTypeTypeOf(out HNObject hValue);

		#endregion

		#region Functions for CbeffPurpose type

		[DllImport("NBiometrics")]
		private static extern int CbeffPurposeTypeOf(out HNObject hValue);

		#endregion

		#region Functions for CbeffProcessedLevel type

		[DllImport("NBiometrics")]
		private static extern int CbeffProcessedLevelTypeOf(out HNObject hValue);

		#endregion

		#region Functions for CbeffRecord type

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordTypeOf(out HNObject hValue);

		#endregion

		#region Functions for CbeffRecord instances

		/// <summary>
		/// Creates an empty native record for the given patron format; fields are then filled
		/// through the setters.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreate(UInt32 patronFormat, out HNObject hRecord);

		/// <summary>
		/// Reads a record from a stream. The header's patron format and the flags are supplied by
		/// the caller.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromStreamEx(HNObject hStream, UInt32 headerPatronFormat, UInt32 flags, out HNObject hRecord);

		/// <summary>
		/// Reads a record from a memory buffer and reports, through pSize, the size the native
		/// reader gives as a pointer-sized unsigned value.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromMemoryNEx(HNObject hBuffer, UInt32 headerPatronFormat, UInt32 flags, out UIntPtr pSize, out HNObject hRecord);

		/// <summary>
		/// Builds a record around an existing data buffer tagged with bdbFormat, rather than
		/// parsing a whole serialized record.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromDataNEx(UInt32 bdbFormat, HNObject hBuffer, UInt32 patronFormat, UInt32 flags, out HNObject hRecord);

		/// <summary>
		/// These factories wrap another standards record object, passed by its handle, into a new
		/// record of the requested patron format.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromIIRecordEx(HNObject hIIRecord, UInt32 patronFormat, UInt32 flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromFCRecordEx(HNObject hFCRecord, uint patronFormat, uint flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromFIRecordEx(HNObject hFIRecord, uint patronFormat, uint flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromFMRecordEx(HNObject hFMRecord, UInt32 patronFormat, UInt32 flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromFMCRecord(HNObject hFMCRecord, UInt32 patronFormat, UInt32 flags, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromANTemplateEx(HNObject hANTemplate, UInt32 patronFormat, UInt32 flags, out HNObject hRecord);

		/// <summary>
		/// Unlike its neighbours, this factory takes no flags argument, so the matching constructor
		/// cannot pass any.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordCreateFromANRecord(HNObject hANRecord, UInt32 patronFormat, out HNObject hRecord);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetPatronFormat(HNObject hRecord, out UInt32 pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetEncryption(HNObject hRecord, out bool pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetEncryption(HNObject hRecord, bool value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetIntegrity(HNObject hRecord, out bool pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetIntegrity(HNObject hRecord, bool value);

		/// <summary>
		/// Optional fields are read as a value plus hasValue. When hasValue is false, the out value
		/// must be ignored, and the properties then return null.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetIntegrityOptions(HNObject hRecord, out CbeffIntegrityOptions pValue, out bool hasValue);

		/// <summary>
		/// Paired setter overloads: the ref form passes a value, and the IntPtr form is called with
		/// IntPtr.Zero to pass a null pointer, which the properties use to clear the field.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetIntegrityOptions(HNObject hRecord, ref CbeffIntegrityOptions value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetIntegrityOptions(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBdbFormat(HNObject hRecord, out UInt32 pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbFormat(HNObject hRecord, UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBdbBuffer(HNObject hRecord, out HNObject phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbBuffer(HNObject hRecord, HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBiometricType(HNObject hRecord, out CbeffBiometricType pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBiometricType(HNObject hRecord, CbeffBiometricType value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBiometricSubType(HNObject hRecord, out CbeffBiometricSubType pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBiometricSubType(HNObject hRecord, CbeffBiometricSubType value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetChallengeResponse(HNObject hRecord, out HNObject phBuffer);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetChallengeResponse(HNObject hRecord, HNObject hBuffer);

		/// <summary>
		/// Dates cross the boundary as Int64 tick counts rather than as DateTime values; the
		/// properties convert on each side.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBdbCreationDate(HNObject hRecord, out Int64 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbCreationDate(HNObject hRecord, ref Int64 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbCreationDate(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBdbIndex(HNObject hRecord, out HNObject phBuffer);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbIndex(HNObject hRecord, HNObject hBuffer);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetProduct(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetProduct(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetProduct(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetCaptureDevice(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetCaptureDevice(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetCaptureDevice(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetFeatureExtractionAlgorithm(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetFeatureExtractionAlgorithm(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetFeatureExtractionAlgorithm(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetComparisonAlgorithm(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetComparisonAlgorithm(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetComparisonAlgorithm(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetQualityAlgorithm(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetQualityAlgorithm(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetQualityAlgorithm(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetCompressionAlgorithm(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetCompressionAlgorithm(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetCompressionAlgorithm(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetProcessedLevel(HNObject hRecord, out CbeffProcessedLevel phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetProcessedLevel(HNObject hRecord, CbeffProcessedLevel value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetPurpose(HNObject hRecord, out CbeffPurpose phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetPurpose(HNObject hRecord, CbeffPurpose value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetQuality(HNObject hRecord, out Byte phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetQuality(HNObject hRecord, ref Byte value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetQuality(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBdbValidityPeriod(HNObject hRecord, out CbeffTimeInterval phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbValidityPeriod(HNObject hRecord, ref CbeffTimeInterval value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBdbValidityPeriod(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBirCreationDate(HNObject hRecord, out Int64 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBirCreationDate(HNObject hRecord, ref Int64 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBirCreationDate(HNObject hRecord, IntPtr value);

		/// <summary>
		/// The creator text moves as an HNString handle, wrapped by the base GetString and
		/// SetString helpers.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetCreator(HNObject hRecord, out HNString phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetCreator(HNObject hRecord, HNString value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBirIndex(HNObject hRecord, out HNObject phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBirIndex(HNObject hRecord, HNObject value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetPayload(HNObject hRecord, out HNObject phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetPayload(HNObject hRecord, HNObject value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetBirValidityPeriod(HNObject hRecord, out CbeffTimeInterval phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBirValidityPeriod(HNObject hRecord, ref CbeffTimeInterval value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetBirValidityPeriod(HNObject hRecord, IntPtr value);

		/// <summary>
		/// Only getters exist for the two version numbers, so the matching properties are
		/// read-only.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetCbeffVersion(HNObject hRecord, out byte pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetPatronHeaderVersion(HNObject hRecord, out byte pValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetSbFormat(HNObject hRecord, out UInt32 phValue, out bool hasValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetSbFormat(HNObject hRecord, ref UInt32 value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetSbFormat(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordGetSbBuffer(HNObject hRecord, out HNObject phValue);

		[DllImport("NBiometrics")]
		private static extern int CbeffRecordSetSbBuffer(HNObject hRecord, HNObject phValue);

		/// <summary>
		/// Produces a new native BerTlv object from this record, shaped by flags, and returns its
		/// handle through phValue.
		/// </summary>
		[DllImport("NBiometrics")]
		private static extern int CbeffRecordToBerTlv(HNObject hRecord, uint flags, out HNObject phValue);
		#endregion

		#endregion

		#region Fields

		/// <summary>
		/// Created once in the private constructor and readonly, so Records returns the same
		/// collection instance for the life of this wrapper and is never null.
		/// </summary>
		private readonly RecordCollection _records;

		#endregion

		#region Private Methods

		/// <summary>
		/// The simplest factory: there is no argument to null-check, and a failing native status
		/// makes NResult.Check throw before any handle is returned.
		/// </summary>
		private static HNObject Create(uint patronFormat)
		{
			HNObject handle;
			NResult.Check(CbeffRecordCreate(patronFormat, out handle));
			return handle;
		}

		/// <summary>
		/// The null check runs before stream.SafeHandle is read. A null stream therefore raises
		/// ArgumentNullException naming "stream" instead of a NullReferenceException.
		/// </summary>
		private static HNObject Create(NStream stream, uint patronFormat, uint flags)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromStreamEx(stream.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		/// <summary>
		/// Parses a record from memory and also returns how large the native reader says the record
		/// was. The handle is created before the size is converted, so a failed conversion must
		/// release the handle here.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint patronFormat, uint flags, out int size)
		{
			if (buffer == null) throw new ArgumentNullException("buffer");
			HNObject handle;
			UIntPtr uiSize;
			NResult.Check(CbeffRecordCreateFromMemoryNEx(buffer.SafeHandle, patronFormat, flags, out uiSize, out handle));
			try
			{
				// The size is narrowed to uint and then to int inside checked. For example,
				// 3,000,000,000 fits in uint but exceeds int.MaxValue (2,147,483,647), so the int
				// step throws OverflowException instead of wrapping to a negative number.
				size = checked((int)(uint)uiSize);
				return handle;
			}
			catch
			{
				// The caller never receives the handle when the conversion throws, so it is
				// disposed here and the exception is rethrown unchanged.
				handle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Used by the constructors that do not ask for the size; the value is computed, and its
		/// overflow check still applies, but is discarded.
		/// </summary>
		private static HNObject Create(NBuffer buffer, uint patronFormat, uint flags)
		{
			int size;
			return Create(buffer, patronFormat, flags, out size);
		}

		/// <summary>
		/// Only bdbBuffer is null-checked; bdbFormat is a plain number and goes to the native side
		/// as given.
		/// </summary>
		private static HNObject Create(uint bdbFormat, NBuffer bdbBuffer, uint patronFormat, uint flags)
		{
			if (bdbBuffer == null) throw new ArgumentNullException("bdbBuffer");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromDataNEx(bdbFormat, bdbBuffer.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		/// <summary>
		/// This and the following factories share one shape: reject a null source with
		/// ArgumentNullException, pass its handle with patronFormat and flags, check the status and
		/// return the new handle.
		/// </summary>
		private static HNObject Create(IIRecord iiRecord, uint patronFormat, uint flags)
		{
			if (iiRecord == null) throw new ArgumentNullException("iiRecord");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromIIRecordEx(iiRecord.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		private static HNObject Create(FCRecord fcRecord, uint patronFormat, uint flags)
		{
			if (fcRecord == null) throw new ArgumentNullException("fcRecord");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromFCRecordEx(fcRecord.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		private static HNObject Create(FIRecord fiRecord, uint patronFormat, uint flags)
		{
			if (fiRecord == null) throw new ArgumentNullException("fiRecord");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromFIRecordEx(fiRecord.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		private static HNObject Create(FMRecord fmRecord, uint patronFormat, uint flags)
		{
			if (fmRecord == null) throw new ArgumentNullException("fmRecord");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromFMRecordEx(fmRecord.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		private static HNObject Create(FMCRecord fmcRecord, uint patronFormat, uint flags)
		{
			if (fmcRecord == null) throw new ArgumentNullException("fmcRecord");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromFMCRecord(fmcRecord.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		private static HNObject Create(ANTemplate anTemplate, uint patronFormat, uint flags)
		{
			if (anTemplate == null) throw new ArgumentNullException("anTemplate");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromANTemplateEx(anTemplate.SafeHandle, patronFormat, flags, out handle));
			return handle;
		}

		/// <summary>
		/// The only wrapping factory without flags, matching the native signature.
		/// </summary>
		private static HNObject Create(ANRecord anRecord, uint patronFormat)
		{
			if (anRecord == null) throw new ArgumentNullException("anRecord");
			HNObject handle;
			NResult.Check(CbeffRecordCreateFromANRecord(anRecord.SafeHandle, patronFormat, out handle));
			return handle;
		}
		#endregion

		#region Static constructor

		/// <summary>
		/// Runs once before the type is first used, so the native types are mapped before any
		/// handle is wrapped or any NativeType property is read.
		/// </summary>
		static CbeffRecord()
		{
			NTypeMap.Add(CbeffIntegrityOptionsTypeOf, typeof(CbeffIntegrityOptions));
			NTypeMap.Add(CbeffBiometricTypeTypeOf, typeof(CbeffBiometricType));
			NTypeMap.Add(CbeffBiometricSubTypeTypeOf, typeof(CbeffBiometricSubType));
			NTypeMap.Add(CbeffPurposeTypeOf, typeof(CbeffPurpose));
			NTypeMap.Add(CbeffProcessedLevelTypeOf, typeof(CbeffProcessedLevel));
			// Beyond the type pair, this entry supplies a factory that wraps a bare handle in a
			// CbeffRecord through the private constructor, together with the CbeffTimeInterval
			// type.
			NTypeMap.Add(CbeffRecordTypeOf, typeof(CbeffRecord), (HNObject handle) => new CbeffRecord(handle), typeof(CbeffTimeInterval));
		}
		#endregion

		#region Public static properties

		/// <summary>
		/// Gets native type of type CbeffIntegrityOptions.
		/// </summary>
		public static NType CbeffIntegrityOptionsNativeType { get { return GetObject<NType>(CbeffIntegrityOptionsTypeOf, true); } }

		/// <summary>
		/// Gets native type of type CbeffBiometricType.
		/// </summary>
		public static NType CbeffBiometricTypeNativeType { get { return GetObject<NType>(CbeffBiometricTypeTypeOf, true); } }

		/// <summary>
		/// Gets native type of type CbeffBiometricSubType.
		/// </summary>
		public static NType CbeffBiometricSubTypeNativeType { get { return GetObject<NType>(CbeffBiometricSubTypeTypeOf, true); } }

		/// <summary>
		/// Gets native type of type CbeffPurpose.
		/// </summary>
		public static NType CbeffPurposeNativeType { get { return GetObject<NType>(CbeffPurposeTypeOf, true); } }

		/// <summary>
		/// Gets native type of type CbeffProcessedLevel.
		/// </summary>
		public static NType CbeffProcessedLevelNativeType { get { return GetObject<NType>(CbeffProcessedLevelTypeOf, true); } }
		#endregion

		#region Public static properties

		/// <summary>
		/// Gets native type of this type.
		/// </summary>
		public static NType NativeType { get { return GetObject<NType>(CbeffRecordTypeOf, true); } }
		#endregion

		#region Private constructors

		/// <summary>
		/// Every public constructor chains here, as does the NTypeMap factory, so every CbeffRecord
		/// has its _records collection.
		/// </summary>
		private CbeffRecord(HNObject handle)
			: base(handle)
		{
			_records = new RecordCollection(this);
		}
		#endregion

		#region Public constructors

		/// <summary>
		/// Creates an empty record whose patron format is fixed by this argument; PatronFormat has
		/// no setter afterwards.
		/// </summary>
		public CbeffRecord(uint patronFormat)
			: this(Create(patronFormat))
		{
		}

		/// <summary>
		/// Overloads without a flags parameter pass 0, setting no flag bits.
		/// </summary>
		public CbeffRecord(NBuffer buffer, uint patronFormat)
			: this(Create(buffer, patronFormat, 0))
		{
		}

		public CbeffRecord(NBuffer buffer, uint patronFormat, uint flags)
			: this(Create(buffer, patronFormat, flags))
		{
		}

		/// <summary>
		/// The size parameter receives the record size reported by the native reader, already
		/// checked to fit in an int.
		/// </summary>
		public CbeffRecord(NBuffer buffer, uint patronFormat, out int size)
			: this(Create(buffer, patronFormat, 0, out size))
		{
		}

		public CbeffRecord(NBuffer buffer, uint patronFormat, uint flags, out int size)
			: this(Create(buffer, patronFormat, flags, out size))
		{
		}

		/// <summary>
		/// Stream overloads do not report a size, unlike the buffer overloads.
		/// </summary>
		public CbeffRecord(NStream stream, uint patronFormat)
			: this(Create(stream, patronFormat, 0))
		{
		}

		public CbeffRecord(NStream stream, uint patronFormat, uint flags)
			: this(Create(stream, patronFormat, flags))
		{
		}

		/// <summary>
		/// Wraps raw data of the given bdbFormat instead of parsing a full serialized record from
		/// the buffer.
		/// </summary>
		public CbeffRecord(uint bdbFormat, NBuffer bdbBuffer, uint patronFormat)
			: this(Create(bdbFormat, bdbBuffer, patronFormat, 0))
		{
		}

		public CbeffRecord(uint bdbFormat, NBuffer bdbBuffer, uint patronFormat, uint flags)
			: this(Create(bdbFormat, bdbBuffer, patronFormat, flags))
		{
		}

		public CbeffRecord(IIRecord iiRecord, uint patronFormat)
			: this(Create(iiRecord, patronFormat, 0))
		{
		}

		public CbeffRecord(IIRecord iiRecord, uint patronFormat, uint flags)
			: this(Create(iiRecord, patronFormat, flags))
		{
		}

		public CbeffRecord(FCRecord fcRecord, uint patronFormat)
			: this(Create(fcRecord, patronFormat, 0))
		{
		}

		public CbeffRecord(FCRecord fcRecord, uint patronFormat, uint flags)
			: this(Create(fcRecord, patronFormat, flags))
		{
		}

		public CbeffRecord(FIRecord fiRecord, uint patronFormat)
			: this(Create(fiRecord, patronFormat, 0))
		{
		}

		public CbeffRecord(FIRecord fiRecord, uint patronFormat, uint flags)
			: this(Create(fiRecord, patronFormat, flags))
		{
		}

		public CbeffRecord(FMRecord fmRecord, uint patronFormat)
			: this(Create(fmRecord, patronFormat, 0))
		{
		}

		public CbeffRecord(FMRecord fmRecord, uint patronFormat, uint flags)
			: this(Create(fmRecord, patronFormat, flags))
		{
		}

		public CbeffRecord(FMCRecord fmcRecord, uint patronFormat)
			: this(Create(fmcRecord, patronFormat, 0))
		{
		}

		public CbeffRecord(FMCRecord fmcRecord, uint patronFormat, uint flags)
			: this(Create(fmcRecord, patronFormat, flags))
		{
		}

		public CbeffRecord(ANTemplate anTemplate, uint patronFormat)
			: this(Create(anTemplate, patronFormat, 0))
		{
		}

		public CbeffRecord(ANTemplate anTemplate, uint patronFormat, uint flags)
			: this(Create(anTemplate, patronFormat, flags))
		{
		}

		/// <summary>
		/// There is no flags overload for this source, because the native factory accepts none.
		/// </summary>
		public CbeffRecord(ANRecord anRecord, uint patronFormat)
			: this(Create(anRecord, patronFormat))
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Shorthand for ToBerTlv(0), with no flag bits set.
		/// </summary>
		public SmartCards.BerTlv ToBerTlv()
		{
			return ToBerTlv(0);
		}

		/// <summary>
		/// The native call creates a new object, and FromHandle wraps it as SmartCards.BerTlv. If
		/// the wrapping throws, the handle is disposed before the exception is rethrown, because no
		/// wrapper exists to release it.
		/// </summary>
		public SmartCards.BerTlv ToBerTlv(uint flags)
		{
			HNObject handle;
			
			NResult.Check(CbeffRecordToBerTlv(SafeHandle, flags, out handle));
			try
			{
				return NObject.FromHandle<SmartCards.BerTlv>(handle);
			}
			catch
			{
				handle.Dispose();
				throw;
			}
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Casts the base owner. The result is null when there is no owner, and the cast throws
		/// InvalidCastException if the owner is some other type.
		/// </summary>
		public CbeffRecord Owner
		{
			get { return (CbeffRecord)base.Owner; }
		}

		/// <summary>
		/// Read-only here; the value comes from the patronFormat given when the record was created
		/// or read.
		/// </summary>
		public uint PatronFormat
		{
			get
			{
				uint value;
				NResult.Check(CbeffRecordGetPatronFormat(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Both Encryption and Integrity are plain flags. Each read or write is one native call,
		/// with no managed caching.
		/// </summary>
		public bool Encryption
		{
			get
			{
				bool value;
				NResult.Check(CbeffRecordGetEncryption(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetEncryption(SafeHandle, value));
			}
		}

		public bool Integrity
		{
			get
			{
				bool value;
				NResult.Check(CbeffRecordGetIntegrity(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetIntegrity(SafeHandle, value));
			}
		}

		/// <summary>
		/// Setting null clears the native options by passing a null pointer; reading returns null
		/// whenever the native side reports no value.
		/// </summary>
		public CbeffIntegrityOptions? IntegrityOptions
		{
			get
			{
				CbeffIntegrityOptions value;
				bool hasValue;
				NResult.Check(CbeffRecordGetIntegrityOptions(SafeHandle, out value, out hasValue));
				return hasValue ? (CbeffIntegrityOptions?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					// The value is copied to a local because a nullable's Value property cannot be
					// passed by ref.
					var val = value.Value;
					NResult.Check(CbeffRecordSetIntegrityOptions(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetIntegrityOptions(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// BdbFormat is a plain number with no null state. Changing it does not by itself alter
		/// BdbBuffer.
		/// </summary>
		public uint BdbFormat
		{
			get
			{
				uint value;
				NResult.Check(CbeffRecordGetBdbFormat(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetBdbFormat(SafeHandle, value));
			}
		}

		/// <summary>
		/// Buffer properties go through the base GetObject and SetObject helpers, which pair the
		/// native getter or setter with the wrapping of NBuffer handles.
		/// </summary>
		public NBuffer BdbBuffer
		{
			get
			{
				return GetObject<NBuffer>(CbeffRecordGetBdbBuffer);
			}
			set
			{
				SetObject(CbeffRecordSetBdbBuffer, value);
			}
		}

		public CbeffBiometricType BiometricType
		{
			get
			{
				CbeffBiometricType value;
				NResult.Check(CbeffRecordGetBiometricType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetBiometricType(SafeHandle, value));
			}
		}

		public CbeffBiometricSubType BiometricSubType
		{
			get
			{
				CbeffBiometricSubType value;
				NResult.Check(CbeffRecordGetBiometricSubType(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetBiometricSubType(SafeHandle, value));
			}
		}

		public NBuffer ChallengeResponse
		{
			get
			{
				return GetObject<NBuffer>(CbeffRecordGetChallengeResponse);
			}
			set
			{
				SetObject(CbeffRecordSetChallengeResponse, value);
			}
		}

		/// <summary>
		/// Stored as DateTime.Ticks, and read back with Kind set to Utc. The setter passes Ticks
		/// without converting: a Local value of 10:00 is stored as the ticks of 10:00 and comes
		/// back as 10:00 Utc.
		/// </summary>
		public DateTime? BdbCreationDate
		{
			get
			{
				long value;
				bool hasValue;
				NResult.Check(CbeffRecordGetBdbCreationDate(SafeHandle, out value, out hasValue));
				return hasValue ? (DateTime?)new DateTime(value, DateTimeKind.Utc) : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value.Ticks;
					NResult.Check(CbeffRecordSetBdbCreationDate(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetBdbCreationDate(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public NBuffer BdbIndex
		{
			get
			{
				return GetObject<NBuffer>(CbeffRecordGetBdbIndex);
			}
			set
			{
				SetObject(CbeffRecordSetBdbIndex, value);
			}
		}

		/// <summary>
		/// Each nullable identifier below follows one rule: null clears the field through
		/// IntPtr.Zero, and any other value, including 0, is stored as given.
		/// </summary>
		public uint? ProductId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetProduct(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetProduct(SafeHandle, ref val));

				}
				else
				{
					NResult.Check(CbeffRecordSetProduct(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? CaptureDeviceId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetCaptureDevice(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetCaptureDevice(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetCaptureDevice(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// The same clear-or-store rule holds for FeatureExtractionAlgorithmId, as for the other
		/// algorithm identifiers that follow.
		/// </summary>
		public uint? FeatureExtractionAlgorithmId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetFeatureExtractionAlgorithm(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetFeatureExtractionAlgorithm(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetFeatureExtractionAlgorithm(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? ComparisonAlgorithmId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetComparisonAlgorithm(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetComparisonAlgorithm(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetComparisonAlgorithm(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? QualityAlgorithmId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetQualityAlgorithm(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetQualityAlgorithm(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetQualityAlgorithm(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public uint? CompressionAlgorithmId
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetCompressionAlgorithm(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetCompressionAlgorithm(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetCompressionAlgorithm(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// ProcessedLevel and Purpose are required enum fields with no null state, so their setters
		/// always pass a value.
		/// </summary>
		public CbeffProcessedLevel ProcessedLevel
		{
			get
			{
				CbeffProcessedLevel value;
				NResult.Check(CbeffRecordGetProcessedLevel(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetProcessedLevel(SafeHandle, value));
			}
		}

		public CbeffPurpose Purpose
		{
			get
			{
				CbeffPurpose value;
				NResult.Check(CbeffRecordGetPurpose(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CbeffRecordSetPurpose(SafeHandle, value));
			}
		}

		/// <summary>
		/// Quality is a single byte, so it holds 0 to 255. Null means absent, which differs from a
		/// stored 0.
		/// </summary>
		public byte? Quality
		{
			get
			{
				byte value;
				bool hasValue;
				NResult.Check(CbeffRecordGetQuality(SafeHandle, out value, out hasValue));
				return hasValue ? (byte?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetQuality(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetQuality(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// The interval struct is copied to a local so it can be passed by ref; null clears the
		/// period.
		/// </summary>
		public CbeffTimeInterval? BdbValidityPeriod
		{
			get
			{
				CbeffTimeInterval value;
				bool hasValue;
				NResult.Check(CbeffRecordGetBdbValidityPeriod(SafeHandle, out value, out hasValue));
				return hasValue ? (CbeffTimeInterval?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetBdbValidityPeriod(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetBdbValidityPeriod(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Follows the same tick and Utc rules as BdbCreationDate, applied to a separate native
		/// field.
		/// </summary>
		public DateTime? BirCreationDate
		{
			get
			{
				long value;
				bool hasValue;
				NResult.Check(CbeffRecordGetBirCreationDate(SafeHandle, out value, out hasValue));
				return hasValue ? (DateTime?) new DateTime(value, DateTimeKind.Utc) : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value.Ticks;
					NResult.Check(CbeffRecordSetBirCreationDate(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetBirCreationDate(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// Stored on the native side as an HNString through the base string helpers; each read
		/// builds a new managed string.
		/// </summary>
		public string Creator
		{
			get
			{
				return GetString(CbeffRecordGetCreator);
			}
			set
			{
				SetString(CbeffRecordSetCreator, value);
			}
		}

		/// <summary>
		/// BirIndex, Payload and SbBuffer are separate native buffer fields that use the same
		/// GetObject and SetObject helpers as BdbBuffer.
		/// </summary>
		public NBuffer BirIndex
		{
			get
			{
				return GetObject<NBuffer>(CbeffRecordGetBirIndex);
			}
			set
			{
				SetObject(CbeffRecordSetBirIndex, value);
			}
		}

		public NBuffer Payload
		{
			get
			{
				return GetObject<NBuffer>(CbeffRecordGetPayload);
			}
			set
			{
				SetObject(CbeffRecordSetPayload, value);
			}
		}

		public CbeffTimeInterval? BirValidityPeriod
		{
			get
			{
				CbeffTimeInterval value;
				bool hasValue;
				NResult.Check(CbeffRecordGetBirValidityPeriod(SafeHandle, out value, out hasValue));
				return hasValue ? (CbeffTimeInterval?)value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetBirValidityPeriod(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetBirValidityPeriod(SafeHandle, IntPtr.Zero));
				}
			}
		}

		/// <summary>
		/// CbeffVersion and PatronHeaderVersion are read-only; no native setter is declared for
		/// either.
		/// </summary>
		public byte CbeffVersion
		{
			get
			{
				byte value;
				NResult.Check(CbeffRecordGetCbeffVersion(SafeHandle, out value));
				return value;
			}
		}

		public byte PatronHeaderVersion
		{
			get
			{
				byte value;
				NResult.Check(CbeffRecordGetPatronHeaderVersion(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Optional like the algorithm identifiers: null clears the field through a null pointer.
		/// </summary>
		public uint? SbFormat
		{
			get
			{
				uint value;
				bool hasValue;
				NResult.Check(CbeffRecordGetSbFormat(SafeHandle, out value, out hasValue));
				return hasValue ? (uint?) value : null;
			}
			set
			{
				if (value.HasValue)
				{
					var val = value.Value;
					NResult.Check(CbeffRecordSetSbFormat(SafeHandle, ref val));
				}
				else
				{
					NResult.Check(CbeffRecordSetSbFormat(SafeHandle, IntPtr.Zero));
				}
			}
		}

		public NBuffer SbBuffer
		{
			get
			{
				return GetObject<NBuffer>(CbeffRecordGetSbBuffer);
			}
			set
			{
				SetObject(CbeffRecordSetSbBuffer, value);
			}
		}

		/// <summary>
		/// Returns the collection built in the private constructor. Changes made through it go
		/// straight to the native child list of this record.
		/// </summary>
		public RecordCollection Records
		{
			get
			{
				return _records;
			}
		}
		#endregion
	}
}
