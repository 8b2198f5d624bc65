/*
 * Wraps a native voice-recording record so that its fields are read and written through native
 * calls on the record's handle. A static constructor registers the native type descriptors with
 * the type map. The record's own entry carries the factory, which is the only way an instance is
 * built from a handle, and that constructor then creates ten list wrappers bound to the record.
 * Optional struct fields share one sequence: the getter fetches a native struct plus a presence
 * flag, converts it to a nullable managed value and frees the native copy, while the setter either
 * builds a temporary native struct and frees it afterwards or sends a null pointer to clear the
 * field. Property accessors check each native result with NResult.Check, whereas the nested list
 * classes return raw results from their hooks to the shared struct-collection base.
 */
namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.InteropServices;
	using Neurotec.Biometrics.Standards.Interop;
	using Neurotec.Interop;
	using Neurotec.Sound;
	using Neurotec.Collections.ObjectModel;

	/// <summary>
	/// Managed view of a voice-recording record; every property reads or writes the native record
	/// directly, so no state is cached here apart from the collection wrappers.
	/// </summary>
	public sealed class ANType11Record : ANAsciiBinaryRecord
	{
		#region Fields

		/// <summary>
		/// Field numbers of this record type, used to address individual fields.
		/// </summary>
		public const int FieldAod = 3;
		/// <summary>
		/// Numbering starts at 3 and skips 4, so FieldVrso is 5; the field numbers cannot be
		/// produced by counting up from FieldAod.
		/// </summary>
		public const int FieldVrso = 5;
		public const int FieldVrc = 6;
		public const int FieldArec = 7;
		public const int FieldAqs = 8;
		public const int FieldRcd = 9;
		public const int FieldVrd = 10;
		public const int FieldTrd = 11;
		public const int FieldPmo = 12;
		public const int FieldCont = 13;
		public const int FieldCdc = 14;
		/// <summary>
		/// The numbering jumps from 14 to 21 here, and later from 28 to 32 and from 38 to 51, so
		/// the constants form no contiguous range and code that walks fields has to use these names
		/// rather than an index range.
		/// </summary>
		public const int FieldRed = 21;
		public const int FieldRdd = 22;
		public const int FieldDis = 23;
		public const int FieldDcd = 24;
		public const int FieldVoc = 25;
		public const int FieldVcd = 26;
		public const int FieldOcon = 27;
		public const int FieldOcd = 28;
		public const int FieldSGeo = 32;
		public const int FieldSqv = 33;
		public const int FieldVci = 34;
		public const int FieldPpy = 35;
		public const int FieldVscd = 36;
		public const int FieldScc = 37;
		public const int FieldSch = 38;
		public const int FieldCom = 51;

		/// <summary>
		/// Length and range limits for the record's fields; these values are not checked in this
		/// class.
		/// </summary>
		public const int MaxSourceOrganizationNameLength = 400;
		public const int MaxSourceOrganizationContactLength = 200;
		/// <summary>
		/// The country code is the only text field here with both a minimum and a maximum, so a
		/// valid code has length 2 or 3; the other text limits only cap the length.
		/// </summary>
		public const int MinSourceOrganizationCountryCodeLength = 2;
		public const int MaxSourceOrganizationCountryCodeLength = 3;

		/// <summary>
		/// Make, model and serial number share the same 50-character cap.
		/// </summary>
		public const int MaxRecordingDeviceMakeLength = 50;
		public const int MaxRecordingDeviceModelLength = 50;
		public const int MaxRecordingDeviceSerialNumberLength = 50;

		/// <summary>
		/// Largest duration values accepted for time, compressed bytes and sample bytes.
		/// </summary>
		public const long MaxRecordingDurationTime = 99999999999L;
		/// <summary>
		/// These byte limits are fourteen nines, 99999999999999, and the time limit is eleven
		/// nines, 99999999999; each exceeds int.MaxValue, 2147483647, which is why these three
		/// constants are long while every other limit in the class is int.
		/// </summary>
		public const long MaxRecordingDurationCompressedBytes = 99999999999999L;
		public const long MaxRecordingDurationSampleBytes = 99999999999999L;

		public const int MaxPhysicalMediaDescriptionLength = 300;
		/// <summary>
		/// Recording speed is held as text of at most 9 characters rather than as a number.
		/// </summary>
		public const int MaxPhysicalMediaRecordingSpeedLength = 9;

		public const int MaxContainerExternalReferenceLength = 80;

		/// <summary>
		/// At 100000000 the sampling-rate cap still fits in int, about 21 times below int.MaxValue,
		/// unlike the duration limits above.
		/// </summary>
		public const int MaxCodecSamplingRateNumber = 100000000;
		public const int MaxCodecBitDepth = 1024;
		public const int MaxCodecNumericFormatLength = 5;
		public const int MaxCodecExternalReferenceLength = 80;

		public const int MaxAuthorityOrganizationLength = 300;

		/// <summary>
		/// A single constant, 9999, bounds both tracks and channels.
		/// </summary>
		public const int MaxTrackAndChannelCount = 9999;

		/// <summary>
		/// Upper bounds on the number of entries in each segment and diary list.
		/// </summary>
		public const int MaxSegmentCount = 600000;
		/// <summary>
		/// The segment identifier ceiling equals the segment count ceiling, 600000, and most list
		/// limits below use the same figure; only quality blocks and processing priorities are far
		/// lower.
		/// </summary>
		public const int MaxSegmentIdentifier = 600000;

		public const int MaxRedactionDiaryCount = 600000;
		public const int MaxDiscontinuityDiaryCount = 600000;
		public const int MaxVocalContentDiaryCount = 600000;
		public const int MaxOtherContentDiaryCount = 600000;

		public const int MaxSegmentGeographicLocationCount = 600000;
		/// <summary>
		/// Quality blocks and processing priorities are capped at 9 entries each, against 600000
		/// for the other lists.
		/// </summary>
		public const int MaxSegmentQualityBlockCount = 9;
		public const int MaxSegmentProcessingPriorityCount = 9;
		public const int MaxSegmentProcessingPriority = 9;
		public const int MaxSegmentContentDescriptionCount = 600000;
		public const int MaxSegmentSpeakerCharacteristicsCount = 600000;
		public const int MaxSegmentChannelCount = 600000;

		public const int MaxContentDiaryTimeSourceDescriptionLength = 300;

		public const int MaxSGeoCellPhoneTowerLength = 100;

		/// <summary>
		/// Language codes are capped at 3 characters, the same as the country code maximum above.
		/// </summary>
		public const int MaxLanguageCodeLength = 3;
		public const int MaxSegmentContentPhoneticTranscriptConventionLength = 100;

		/// <summary>
		/// Limits for speaker characteristics values.
		/// </summary>
		public const int MaxSpeakerCharacteristicsSpeakerCount = 9999;
		/// <summary>
		/// Type-2 record references are capped at 99, well below the 9999 allowed for the speaker
		/// count.
		/// </summary>
		public const int MaxSpeakerCharacteristicsType2RecordReferenceCount = 99;
		/// <summary>
		/// The scales use two ceilings: 5 for impairment level, familiarity degree and vocal
		/// effort, and 9 for language proficiency and intelligibility.
		/// </summary>
		public const int MaxSpeakerCharacteristicsImpairmentLevel = 5;
		public const int MaxSpeakerLanguageProficiencyScale = 9;
		public const int MaxSpeakerCharacteristicsIntelligibilityScale = 9;
		public const int MaxSpeakerCharacteristicsFamiliarityDegree = 5;
		public const int MaxSpeakerCharacteristicsVocalEffortScale = 5;

		public const int MaxSegmentChannelTransducerDistance = 99999;

		/// <summary>
		/// Ten wrappers, one for each repeated list in the record. Because they are readonly they
		/// cannot be replaced after construction, so a reference a caller keeps stays bound to this
		/// same record.
		/// </summary>
		private readonly RedactionDiaryCollection _redactionDiaries;
		private readonly DiscontinuityDiaryCollection _discontinuityDiaries;
		private readonly VocalContentDiaryCollection _vocalContentDiaries;
		private readonly OtherContentDiaryCollection _otherContentDiaries;
		private readonly SegmentGeographicLocationCollection _segmentGeographicLocations;
		private readonly SegmentQualityBlockCollection _segmentQualityBlocks;
		private readonly SegmentProcessingPriorityCollection _segmentProcessingPriorities;
		private readonly SegmentContentDescriptionCollection _segmentContentDescriptions;
		private readonly SegmentSpeakerCharacteristicsCollection _segmentSpeakersCharacteristics;
		private readonly SegmentChannelCollection _segmentChannels;
		#endregion

		#region Native

		/// <summary>
		/// The flags value is passed through untouched. On success the out handle is a new sound
		/// buffer object, which the managed overload wraps, or disposes if wrapping fails.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordToNSoundBuffer(HNObject hRecord, uint flags, out HNObject hSoundBuffer);

		/// <summary>
		/// Each TypeOf import returns a native type descriptor handle; the static constructor pairs
		/// these with managed types, and the NativeType properties fetch them on demand.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANAudioObjectDescriptorTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANSourceOrganizationTypeTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANAssignedVoiceIndicatorTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANSpeakerPluralityCodeTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANContainerCodeTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANCodecCodeTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANProcessingIndicatorTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANDiarizationIndicatorTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANSpeechStyleDescriptionTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANEmotionalStateTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANVocalStyleTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANRecordingAwarenessTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANAudioCaptureDeviceTypeOf(out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANMicrophoneTypeTypeOf(out HNObject hValue);

		/// <summary>
		/// This descriptor is for the record type itself, and among this class's registrations it
		/// is the only one paired with a handle factory.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordTypeOf(out HNObject hValue);

		/// <summary>
		/// The audio object descriptor is always present: its getter has no presence flag and there
		/// is no null-pointer setter, so this class can read and replace it but never clear it.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetAudioObjectDescriptor(HNObject hRecord, out ANAudioObjectDescriptor value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetAudioObjectDescriptor(HNObject hRecord, ANAudioObjectDescriptor value);

		/// <summary>
		/// Each optional struct field uses three imports: a getter that also reports presence, a
		/// setter taking the native struct by [In] ref, and an IntPtr overload that lets the
		/// property pass IntPtr.Zero to clear the field.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetSourceOrganization(HNObject hRecord, out ANSourceOrganization_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetSourceOrganization(HNObject hRecord, [In] ref ANSourceOrganization_ value);

		/// <summary>
		/// Every call to this overload in the class passes IntPtr.Zero, so it is used only to clear
		/// the field, never to send a struct through a raw pointer.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetSourceOrganization(HNObject hRecord, IntPtr value);

		/// <summary>
		/// Voice recording content uses the same trio of imports as source organization, with
		/// ANVoiceRecordingContent_ as its native form.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetVoiceRecordingContent(HNObject hRecord, out ANVoiceRecordingContent_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetVoiceRecordingContent(HNObject hRecord, [In] ref ANVoiceRecordingContent_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetVoiceRecordingContent(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetAudioRecordingDevice(HNObject hRecord, out ANAudioRecordingDevice_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetAudioRecordingDevice(HNObject hRecord, [In] ref ANAudioRecordingDevice_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetAudioRecordingDevice(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetAcquisitionSource(HNObject hRecord, out ANAcquisitionSource_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetAcquisitionSource(HNObject hRecord, [In] ref ANAcquisitionSource_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetAcquisitionSource(HNObject hRecord, IntPtr value);

		/// <summary>
		/// Dates cross as a long tick count with no presence flag and no IntPtr overload; absence
		/// is carried inside the long itself, as the property's handling of -1 shows.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetRecordCreationDate(HNObject hRecord, out long value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetRecordCreationDate(HNObject hRecord, long value);

		/// <summary>
		/// Recording duration is marshalled as ANRecordingDuration itself rather than as an
		/// underscore-suffixed native form, so its property needs no Create, ToStruct or Dispose
		/// step.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetRecordingDuration(HNObject hRecord, out ANRecordingDuration value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetRecordingDuration(HNObject hRecord, [In] ref ANRecordingDuration value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetRecordingDuration(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetPhysicalMediaObject(HNObject hRecord, out ANPhysicalMediaObject_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetPhysicalMediaObject(HNObject hRecord, [In] ref ANPhysicalMediaObject_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetPhysicalMediaObject(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetContainer(HNObject hRecord, out ANContainer_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetContainer(HNObject hRecord, [In] ref ANContainer_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetContainer(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetCodec(HNObject hRecord, out ANCodec_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetCodec(HNObject hRecord, [In] ref ANCodec_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetCodec(HNObject hRecord, IntPtr value);

		/// <summary>
		/// Redaction and discontinuity imports take the same ANAudioInformation_ struct, so a
		/// swapped entry point would still compile yet read or write the other record field.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetRedaction(HNObject hRecord, out ANAudioInformation_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetRedaction(HNObject hRecord, [In] ref ANAudioInformation_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetRedaction(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetDiscontinuity(HNObject hRecord, out ANAudioInformation_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetDiscontinuity(HNObject hRecord, [In] ref ANAudioInformation_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetDiscontinuity(HNObject hRecord, IntPtr value);

		/// <summary>
		/// Vocal and other content likewise share ANContentInformation_; only the entry point name
		/// separates the two fields.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetVocalContent(HNObject hRecord, out ANContentInformation_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetVocalContent(HNObject hRecord, [In] ref ANContentInformation_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetVocalContent(HNObject hRecord, IntPtr value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetOtherContent(HNObject hRecord, out ANContentInformation_ value, out bool hasValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetOtherContent(HNObject hRecord, [In] ref ANContentInformation_ value);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetOtherContent(HNObject hRecord, IntPtr value);

		/// <summary>
		/// Collision identifiers travel as a handle to a native array object, not as a struct, so
		/// the property wraps and unwraps an NArray instead of using Create and Dispose.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetVocalCollisionIdentifiers(HNObject hRecord, out HNObject hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetVocalCollisionIdentifiers(HNObject hRecord, HNObject hValue);

		/// <summary>
		/// The comment crosses as a string handle, the shape that the base class's GetString and
		/// SetString helpers accept as delegates.
		/// </summary>
		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordGetCommentN(HNObject hRecord, out HNString hValue);

		[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
		private static extern int ANType11RecordSetCommentN(HNObject hRecord, HNString hValue);

		#endregion Native

		#region Constructors

		/// <summary>
		/// Registers each native enum and struct type with its managed counterpart so objects
		/// crossing the native boundary map to these types; the record type also gets a factory
		/// that wraps a native handle.
		/// </summary>
		static ANType11Record()
		{
			// A static constructor runs once, before any instance is created or any static member
			// is used, so these registrations are in place before the record type or its enums are
			// looked up. These fourteen entries pass no factory delegate, unlike the record's own
			// entry below.
			NTypeMap.Add(new NObject.GetObjectPlain(ANAudioObjectDescriptorTypeOf), typeof(ANAudioObjectDescriptor));
			NTypeMap.Add(new NObject.GetObjectPlain(ANSourceOrganizationTypeTypeOf), typeof(ANSourceOrganizationType));
			NTypeMap.Add(new NObject.GetObjectPlain(ANAssignedVoiceIndicatorTypeOf), typeof(ANAssignedVoiceIndicator));
			NTypeMap.Add(new NObject.GetObjectPlain(ANSpeakerPluralityCodeTypeOf), typeof(ANSpeakerPluralityCode));
			NTypeMap.Add(new NObject.GetObjectPlain(ANContainerCodeTypeOf), typeof(ANContainerCode));
			NTypeMap.Add(new NObject.GetObjectPlain(ANCodecCodeTypeOf), typeof(ANCodecCode));
			NTypeMap.Add(new NObject.GetObjectPlain(ANProcessingIndicatorTypeOf), typeof(ANProcessingIndicator));
			NTypeMap.Add(new NObject.GetObjectPlain(ANDiarizationIndicatorTypeOf), typeof(ANDiarizationIndicator));
			NTypeMap.Add(new NObject.GetObjectPlain(ANSpeechStyleDescriptionTypeOf), typeof(ANSpeechStyleDescription));
			NTypeMap.Add(new NObject.GetObjectPlain(ANEmotionalStateTypeOf), typeof(ANEmotionalState));
			NTypeMap.Add(new NObject.GetObjectPlain(ANVocalStyleTypeOf), typeof(ANVocalStyle));
			NTypeMap.Add(new NObject.GetObjectPlain(ANRecordingAwarenessTypeOf), typeof(ANRecordingAwareness));
			NTypeMap.Add(new NObject.GetObjectPlain(ANAudioCaptureDeviceTypeOf), typeof(ANAudioCaptureDevice));
			NTypeMap.Add(new NObject.GetObjectPlain(ANMicrophoneTypeTypeOf), typeof(ANMicrophoneType));
			// The factory lets the type map build an ANType11Record from a raw native handle; the
			// array lists struct types tied to this record.
			NTypeMap.Add(new NObject.GetObjectPlain(ANType11RecordTypeOf), typeof(ANType11Record), new NObject.FromHandlePlain(handle => new ANType11Record(handle)),
				new Type[]
				{
					typeof(ANSourceOrganization), typeof(ANVoiceRecordingContent), typeof(ANAudioRecordingDevice), typeof(ANRecordingDuration),
					typeof(ANPhysicalMediaObject), typeof(ANContainer), typeof(ANCodec), typeof(ANAudioInformation), typeof(ANDiaryInformation),
					typeof(ANContentInformation), typeof(ANContentDiaryInformation), typeof(ANSegmentQualityBlock), typeof(ANSegmentGeographicLocation),
					typeof(ANSegmentSpeakerCharacteristics), typeof(ANSegmentProcessingPriority), typeof(ANSegmentContentDescription), typeof(ANSegmentChannel)
				});
		}

		/// <summary>
		/// Only reached through the type map factory; each collection is bound to this record and
		/// reads and writes its native lists through the record handle.
		/// </summary>
		private ANType11Record(HNObject handle)
			: base(handle)
		{
			// The collections hold no data of their own; every access goes to the native record,
			// so they stay valid for the record's lifetime.
			_redactionDiaries = new RedactionDiaryCollection(this);
			// The base(handle) call has already completed at this point, so the record's handle is
			// set before any wrapper is given this record as its owner.
			_discontinuityDiaries = new DiscontinuityDiaryCollection(this);
			_vocalContentDiaries = new VocalContentDiaryCollection(this);
			_otherContentDiaries = new OtherContentDiaryCollection(this);
			_segmentGeographicLocations = new SegmentGeographicLocationCollection(this);
			_segmentQualityBlocks = new SegmentQualityBlockCollection(this);
			_segmentProcessingPriorities = new SegmentProcessingPriorityCollection(this);
			_segmentContentDescriptions = new SegmentContentDescriptionCollection(this);
			_segmentSpeakersCharacteristics = new SegmentSpeakerCharacteristicsCollection(this);
			_segmentChannels = new SegmentChannelCollection(this);
		}

		#endregion Constructors

		#region Properties

		#region NativeType

		#region Static

		/// <summary>
		/// Native type descriptors; each lookup asks the native library and the true argument makes
		/// a failed lookup an error.
		/// </summary>
		public static NType ANAudioObjectDescriptorNativeType
		{
			// Every read asks the native library again and nothing is stored in a static field, so
			// a caller that needs the value repeatedly can keep it.
			get { return NObject.GetObject<NType>(ANAudioObjectDescriptorTypeOf, true); }
		}

		public static NType ANSourceOrganizationTypeNativeType
		{
			get { return NObject.GetObject<NType>(ANSourceOrganizationTypeTypeOf, true); }
		}

		public static NType ANAssignedVoiceIndicatorNativeType
		{
			get { return NObject.GetObject<NType>(ANAssignedVoiceIndicatorTypeOf, true); }
		}

		public static NType ANSpeakerPluralityCodeNativeType
		{
			get { return NObject.GetObject<NType>(ANSpeakerPluralityCodeTypeOf, true); }
		}

		public static NType ANContainerCodeNativeType
		{
			get { return NObject.GetObject<NType>(ANContainerCodeTypeOf, true); }
		}

		public static NType ANCodecCodeNativeType
		{
			get { return NObject.GetObject<NType>(ANCodecCodeTypeOf, true); }
		}

		public static NType ANProcessingIndicatorNativeType
		{
			get { return NObject.GetObject<NType>(ANProcessingIndicatorTypeOf, true); }
		}

		public static NType ANDiarizationIndicatorNativeType
		{
			get { return NObject.GetObject<NType>(ANDiarizationIndicatorTypeOf, true); }
		}

		public static NType ANSpeechStyleDescriptionNativeType
		{
			get { return NObject.GetObject<NType>(ANSpeechStyleDescriptionTypeOf, true); }
		}

		public static NType ANEmotionalStateNativeType
		{
			get { return NObject.GetObject<NType>(ANEmotionalStateTypeOf, true); }
		}

		public static NType ANVocalStyleNativeType
		{
			get { return NObject.GetObject<NType>(ANVocalStyleTypeOf, true); }
		}

		public static NType ANRecordingAwarenessNativeType
		{
			get { return NObject.GetObject<NType>(ANRecordingAwarenessTypeOf, true); }
		}

		public static NType ANAudioCaptureDeviceNativeType
		{
			get { return NObject.GetObject<NType>(ANAudioCaptureDeviceTypeOf, true); }
		}

		public static NType ANMicrophoneTypeNativeType
		{
			get { return NObject.GetObject<NType>(ANMicrophoneTypeTypeOf, true); }
		}

		/// <summary>
		/// Hides the base class's native type so this record reports its own.
		/// </summary>
		public static new NType NativeType
		{
			// Static members are not virtual, so code that reads NativeType through the base class
			// name still gets the base descriptor; only ANType11Record.NativeType returns this
			// one.
			get { return NObject.GetObject<NType>(ANType11RecordTypeOf, true); }
		}

		#endregion Static

		#endregion NativeType

		#region ToNSoundBuffer

		/// <summary>
		/// Delegates to the flags overload, so any change to conversion, result checking or handle
		/// cleanup belongs there alone.
		/// </summary>
		public NSoundBuffer ToNSoundBuffer()
		{
			// Zero flags asks for the default conversion; the overload below passes any other flag
			// bits to the native library unchanged.
			return ToNSoundBuffer(0);
		}

		/// <summary>
		/// Builds a new sound buffer from the stored audio; the caller owns the returned object.
		/// </summary>
		public NSoundBuffer ToNSoundBuffer(uint flags)
		{
			// Filled only by the native call, and used only after NResult.Check has passed.
			HNObject soundBufferHandle;
			// The native call must succeed before the handle is wrapped; a failed result throws
			// here and no handle is created.
			NResult.Check(ANType11RecordToNSoundBuffer(SafeHandle, flags, out soundBufferHandle));
			// If wrapping fails, the freshly returned native handle would have no owner, so it is
			// released here before the exception is rethrown.
			try
			{
				// On success the wrapper becomes the handle's owner, which is why the catch below
				// disposes the handle only when wrapping fails.
				return NObject.FromHandle<NSoundBuffer>(soundBufferHandle);
			}
			catch (Exception)
			{
				soundBufferHandle.Dispose();
				throw;
			}
		}

		#endregion ToNSoundBuffer

		#region AudioObjectDescriptor

		/// <summary>
		/// A plain value type passed by value, so no marshalling or disposal is needed.
		/// </summary>
		public ANAudioObjectDescriptor AudioObjectDescriptor
		{
			get
			{
				ANAudioObjectDescriptor value;
				// No presence flag exists for this field, so whatever value the native side
				// reports is returned directly, with no nullable wrapping.
				NResult.Check(ANType11RecordGetAudioObjectDescriptor(SafeHandle, out value));
				return value;
			}
			// Each assignment goes straight to the native record. The setter keeps no copy, so a
			// later read always comes from the native side.
			set { NResult.Check(ANType11RecordSetAudioObjectDescriptor(SafeHandle, value)); }
		}

		#endregion AudioObjectDescriptor

		#region SourceOrganization

		/// <summary>
		/// ExpandableObjectConverter lets property grids show the struct's members as child rows
		/// instead of one text value; the same attribute is placed on each optional struct property
		/// below.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANSourceOrganization? SourceOrganization
		{
			get
			{
				ANSourceOrganization_ value;
				bool hasValue;
				// Presence comes only from hasValue; the struct's contents are never inspected to
				// decide whether the field exists.
				NResult.Check(ANType11RecordGetSourceOrganization(SafeHandle, out value, out hasValue));
				// The native struct may hold unmanaged memory even when hasValue is false, so it
				// is disposed in every case after the managed copy is taken.
				try
				{
					// When the field is absent the native struct is ignored and null is returned.
					return hasValue ? ANSourceOrganization_.ToStruct(ref value) : default(ANSourceOrganization?);
				}
				finally
				{
					ANSourceOrganization_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears the field by passing a null pointer; a value is marshalled into a
				// temporary native struct first.
				if (value != null)
				{
					ANSourceOrganization_ nativeValue;
					// Create runs before the try, so if it throws, neither the native setter nor
					// the Dispose in finally is reached.
					ANSourceOrganization_.Create(value.Value, out nativeValue);
					// The temporary native struct is freed whether or not the native setter
					// succeeds; the record keeps its own copy.
					try
					{
						NResult.Check(ANType11RecordSetSourceOrganization(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANSourceOrganization_.Dispose(ref nativeValue);
					}
				}
				else
				{
					// A null pointer removes the source organization from the record.
					NResult.Check(ANType11RecordSetSourceOrganization(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion SourceOrganization

		#region VoiceRecordingContent

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANVoiceRecordingContent? VoiceRecordingContent
		{
			get
			{
				ANVoiceRecordingContent_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetVoiceRecordingContent(SafeHandle, out value, out hasValue));
				// The native struct is disposed even when no value is present, matching the
				// pattern used for every optional struct field.
				try
				{
					// default(ANVoiceRecordingContent?) is null, so a record without this field
					// reads as null, never as a zero-filled struct.
					return hasValue ? ANVoiceRecordingContent_.ToStruct(ref value) : default(ANVoiceRecordingContent?);
				}
				finally
				{
					ANVoiceRecordingContent_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears the field with a null pointer; otherwise a temporary native copy is
				// built and freed after the call.
				if (value != null)
				{
					ANVoiceRecordingContent_ nativeValue;
					// Only value.Value is read. Because the type is a struct, later changes to the
					// caller's variable do not reach the record unless it is assigned again.
					ANVoiceRecordingContent_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetVoiceRecordingContent(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANVoiceRecordingContent_.Dispose(ref nativeValue);
					}
				}
				else
				{
					// Clearing an already absent field still makes the native call; any error that
					// call reports is thrown by NResult.Check.
					NResult.Check(ANType11RecordSetVoiceRecordingContent(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion VoiceRecordingContent

		#region AudioRecordingDevice

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANAudioRecordingDevice? AudioRecordingDevice
		{
			get
			{
				ANAudioRecordingDevice_ value;
				bool hasValue;
				// Each read performs a fresh native call and returns an independent copy. Nothing
				// is held between reads, so two reads can differ if the record changed in between.
				NResult.Check(ANType11RecordGetAudioRecordingDevice(SafeHandle, out value, out hasValue));
				// Disposal runs in the finally block so unmanaged memory is released even if
				// conversion throws.
				try
				{
					return hasValue ? ANAudioRecordingDevice_.ToStruct(ref value) : default(ANAudioRecordingDevice?);
				}
				finally
				{
					ANAudioRecordingDevice_.Dispose(ref value);
				}
			}
			set
			{
				// Null removes the device field; a value is converted to a native struct that is
				// always freed afterwards.
				if (value != null)
				{
					ANAudioRecordingDevice_ nativeValue;
					ANAudioRecordingDevice_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetAudioRecordingDevice(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANAudioRecordingDevice_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetAudioRecordingDevice(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion AudioRecordingDevice

		#region AcquisitionSource

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANAcquisitionSource? AcquisitionSource
		{
			get
			{
				ANAcquisitionSource_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetAcquisitionSource(SafeHandle, out value, out hasValue));
				// The native struct is disposed after conversion whether or not the field was
				// present.
				try
				{
					// ToStruct runs while the native struct is still alive and the finally frees
					// it right after, so the returned value has to hold its own managed data
					// rather than point into native memory.
					return hasValue ? ANAcquisitionSource_.ToStruct(ref value) : default(ANAcquisitionSource?);
				}
				finally
				{
					ANAcquisitionSource_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears the acquisition source; a value goes through a temporary native
				// struct freed in finally.
				if (value != null)
				{
					ANAcquisitionSource_ nativeValue;
					ANAcquisitionSource_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetAcquisitionSource(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANAcquisitionSource_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetAcquisitionSource(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion AcquisitionSource

		#region RecordCreationDate

		public DateTime? RecordCreationDate
		{
			get
			{
				long value;
				// Any value other than -1 must lie within DateTime's tick range, since a negative
				// or too large value makes the DateTime constructor throw
				// ArgumentOutOfRangeException.
				NResult.Check(ANType11RecordGetRecordCreationDate(SafeHandle, out value));
				// The native side uses -1 for "no date"; any other value is read as local-time
				// ticks, so null round-trips as -1 and back to null.
				return value != -1 ? new DateTime(value, DateTimeKind.Local) : default(DateTime?);
			}
			// DateTime ticks are never negative, so no real date can collide with the -1 marker
			// that the getter and setter use for absence.
			set
			{
				// Worked example: in a zone at UTC+2, a Utc value of 10:00 becomes 12:00 Local
				// below and its ticks are sent; the getter later returns 12:00 with Kind Local,
				// the same instant as the input.
				if (value != null)
				{
					// Non-local times are converted first because only the raw ticks are stored
					// and the getter always tags them Local; storing UTC ticks would shift the
					// date by the zone offset on read.
					if (value.Value.Kind != DateTimeKind.Local)
					{
						// ToLocalTime treats an Unspecified value as UTC, so a plain new
						// DateTime(...) created without a kind is shifted by the zone offset
						// before it is stored.
						value = value.Value.ToLocalTime();
					}
				}
				// Null is sent as -1, the same value the getter treats as absent.
				NResult.Check(ANType11RecordSetRecordCreationDate(SafeHandle, value == null ? -1 : value.Value.Ticks));
			}
		}

		#endregion RecordCreationDate

		#region RecordingDuration

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANRecordingDuration? RecordingDuration
		{
			get
			{
				ANRecordingDuration value;
				bool hasValue;
				NResult.Check(ANType11RecordGetRecordingDuration(SafeHandle, out value, out hasValue));
				// This struct is passed across the boundary as is, with no conversion or disposal,
				// so an absent field is reported only through hasValue.
				if (!hasValue)
				{
					return default(ANRecordingDuration?);
				}
				return value;
			}
			set
			{
				// A local copy is needed because the native call takes the struct by reference;
				// null clears the field with a null pointer.
				if (value != null)
				{
					ANRecordingDuration nativeValue = value.Value;
					NResult.Check(ANType11RecordSetRecordingDuration(SafeHandle, ref nativeValue));
				}
				else
				{
					NResult.Check(ANType11RecordSetRecordingDuration(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion RecordingDuration

		#region PhysicalMediaObject

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANPhysicalMediaObject? PhysicalMediaObject
		{
			get
			{
				ANPhysicalMediaObject_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetPhysicalMediaObject(SafeHandle, out value, out hasValue));
				// The native struct is disposed in every case once the managed value has been
				// copied out.
				try
				{
					// Both branches of the conditional finish before finally runs, so disposal
					// always follows conversion and never precedes it.
					return hasValue ? ANPhysicalMediaObject_.ToStruct(ref value) : default(ANPhysicalMediaObject?);
				}
				finally
				{
					ANPhysicalMediaObject_.Dispose(ref value);
				}
			}
			set
			{
				// Null removes the physical media object; a value is marshalled into a native copy
				// that is freed after the call.
				if (value != null)
				{
					ANPhysicalMediaObject_ nativeValue;
					// value.Value cannot throw here, because the null check above has already
					// excluded an empty nullable.
					ANPhysicalMediaObject_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetPhysicalMediaObject(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANPhysicalMediaObject_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetPhysicalMediaObject(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion PhysicalMediaObject

		#region Container

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANContainer? Container
		{
			get
			{
				ANContainer_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetContainer(SafeHandle, out value, out hasValue));
				// Disposal in finally releases the native copy even if conversion throws.
				try
				{
					return hasValue ? ANContainer_.ToStruct(ref value) : default(ANContainer?);
				}
				finally
				{
					ANContainer_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears the container; a value uses a temporary native struct freed in
				// finally.
				if (value != null)
				{
					ANContainer_ nativeValue;
					// As with every optional struct setter, the temporary is built from
					// value.Value, which is a struct copy, so the caller's value is left untouched
					// whatever the native setter does.
					ANContainer_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetContainer(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANContainer_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetContainer(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion Container

		#region Codec

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANCodec? Codec
		{
			get
			{
				ANCodec_ value;
				bool hasValue;
				// A failed native read throws from NResult.Check before the try block is entered,
				// so neither ToStruct nor Dispose runs in that case.
				NResult.Check(ANType11RecordGetCodec(SafeHandle, out value, out hasValue));
				// The native struct is disposed after conversion whether or not a value was
				// present.
				try
				{
					return hasValue ? ANCodec_.ToStruct(ref value) : default(ANCodec?);
				}
				finally
				{
					ANCodec_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears the codec; a value is converted to native form and the temporary is
				// always freed.
				if (value != null)
				{
					ANCodec_ nativeValue;
					ANCodec_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetCodec(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANCodec_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetCodec(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion Codec

		#region Redaction

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANAudioInformation? Redaction
		{
			get
			{
				ANAudioInformation_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetRedaction(SafeHandle, out value, out hasValue));
				// Redaction and discontinuity share one struct type but map to separate native
				// fields.
				try
				{
					return hasValue ? ANAudioInformation_.ToStruct(ref value) : default(ANAudioInformation?);
				}
				finally
				{
					ANAudioInformation_.Dispose(ref value);
				}
			}
			set
			{
				// Null removes the redaction field; otherwise a temporary native struct is created
				// and freed.
				if (value != null)
				{
					ANAudioInformation_ nativeValue;
					ANAudioInformation_.Create(value.Value, out nativeValue);
					try
					{
						// Calling ANType11RecordSetDiscontinuity here would compile, since both
						// setters take ANAudioInformation_, but it would write the discontinuity
						// field instead.
						NResult.Check(ANType11RecordSetRedaction(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANAudioInformation_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetRedaction(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion Redaction

		#region Discontinuity

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANAudioInformation? Discontinuity
		{
			get
			{
				ANAudioInformation_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetDiscontinuity(SafeHandle, out value, out hasValue));
				// The native struct is disposed in every case after the managed copy is taken.
				try
				{
					return hasValue ? ANAudioInformation_.ToStruct(ref value) : default(ANAudioInformation?);
				}
				finally
				{
					ANAudioInformation_.Dispose(ref value);
				}
			}
			set
			{
				// Null removes the discontinuity field; a value goes through a temporary native
				// struct freed in finally.
				if (value != null)
				{
					ANAudioInformation_ nativeValue;
					ANAudioInformation_.Create(value.Value, out nativeValue);
					try
					{
						// This is the counterpart of the Redaction setter; only the entry point
						// differs between the two properties.
						NResult.Check(ANType11RecordSetDiscontinuity(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANAudioInformation_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetDiscontinuity(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion Discontinuity

		#region VocalContent

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANContentInformation? VocalContent
		{
			get
			{
				ANContentInformation_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetVocalContent(SafeHandle, out value, out hasValue));
				// Vocal and other content share one struct type but are read from separate native
				// fields.
				try
				{
					return hasValue ? ANContentInformation_.ToStruct(ref value) : default(ANContentInformation?);
				}
				finally
				{
					ANContentInformation_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears vocal content; a value is marshalled and the temporary freed after
				// the call.
				if (value != null)
				{
					ANContentInformation_ nativeValue;
					ANContentInformation_.Create(value.Value, out nativeValue);
					try
					{
						NResult.Check(ANType11RecordSetVocalContent(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANContentInformation_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetVocalContent(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion VocalContent

		#region OtherContent

		[TypeConverter(typeof(ExpandableObjectConverter))]
		public ANContentInformation? OtherContent
		{
			get
			{
				ANContentInformation_ value;
				bool hasValue;
				NResult.Check(ANType11RecordGetOtherContent(SafeHandle, out value, out hasValue));
				// The native struct is disposed whether or not the field was present.
				try
				{
					return hasValue ? ANContentInformation_.ToStruct(ref value) : default(ANContentInformation?);
				}
				finally
				{
					ANContentInformation_.Dispose(ref value);
				}
			}
			set
			{
				// Null clears other content; a value uses a temporary native struct freed in
				// finally.
				if (value != null)
				{
					ANContentInformation_ nativeValue;
					ANContentInformation_.Create(value.Value, out nativeValue);
					try
					{
						// The entry point is the only thing that keeps this write on the
						// other-content field and off the vocal-content field, because both take
						// ANContentInformation_.
						NResult.Check(ANType11RecordSetOtherContent(SafeHandle, ref nativeValue));
					}
					finally
					{
						ANContentInformation_.Dispose(ref nativeValue);
					}
				}
				else
				{
					NResult.Check(ANType11RecordSetOtherContent(SafeHandle, IntPtr.Zero));
				}
			}
		}

		#endregion OtherContent

		#region VocalCollisionIdentifiers
		
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public uint[] VocalCollisionIdentifiers
		{
			get
			{
				HNObject hValue;
				// A failure throws from NResult.Check before any wrapping, so the catch below only
				// ever sees errors from FromHandle, the null test or the array conversion.
				NResult.Check(ANType11RecordGetVocalCollisionIdentifiers(SafeHandle, out hValue));
				// If wrapping the returned handle fails, the handle is released before rethrowing
				// so it is not left without an owner.
				try
				{
					// ToUInt32Array produces a managed uint[], so the returned array is
					// independent of the record, and editing it changes nothing until it is
					// assigned back.
					var array = NObject.FromHandle<Neurotec.NArray>(hValue);
					// A null array from the native side is returned as null rather than an empty
					// array.
					return (array == null) ? null : array.ToUInt32Array();
				}
				catch
				{
					hValue.Dispose();
					throw;
				}
			}
			set
			{
				// The identifiers are copied into a native array before being handed to the
				// record.
				Neurotec.NArray array = Neurotec.NArray.FromArray(value);
				// ToHandle gives the native setter the handle of the array just built, so the
				// record receives the array object and not the managed uint[].
				NResult.Check(ANType11RecordSetVocalCollisionIdentifiers(SafeHandle, NObject.ToHandle(array)));
			}
		}
		#endregion VocalCollisionIdentifiers

		#region Comment
		/// <summary>
		/// Each read builds a new string from the native value and each write sends the whole text;
		/// this class keeps no copy of either.
		/// </summary>
		public string Comment
		{
			// Reading and writing go through the base string helpers, which marshal the native
			// string handle.
			get { return GetString(ANType11RecordGetCommentN); }
			set { SetString(ANType11RecordSetCommentN, value); }
		}
		#endregion Comment

		#region Collections

		/// <summary>
		/// Each collection is created once in the constructor and the same instance is always
		/// returned.
		/// </summary>
		public RedactionDiaryCollection RedactionDiaries
		{
			// The getter only returns the stored field; no native call happens until a member of
			// the collection itself is used.
			get { return _redactionDiaries; }
		}

		public DiscontinuityDiaryCollection DiscontinuityDiaries
		{
			get { return _discontinuityDiaries; }
		}

		public VocalContentDiaryCollection VocalContentDiaries
		{
			get { return _vocalContentDiaries; }
		}

		public OtherContentDiaryCollection OtherContentDiaries
		{
			get { return _otherContentDiaries; }
		}

		public SegmentGeographicLocationCollection SegmentGeographicLocations
		{
			get { return _segmentGeographicLocations; }
		}

		public SegmentQualityBlockCollection SegmentQualityBlocks
		{
			get { return _segmentQualityBlocks; }
		}

		public SegmentProcessingPriorityCollection SegmentProcessingPriorities
		{
			get { return _segmentProcessingPriorities; }
		}

		public SegmentContentDescriptionCollection SegmentContentDescriptions
		{
			get { return _segmentContentDescriptions; }
		}

		/// <summary>
		/// The property and field are spelled with Speakers while the class uses Speaker, so a
		/// search for one spelling misses the other.
		/// </summary>
		public SegmentSpeakerCharacteristicsCollection SegmentSpeakersCharacteristics
		{
			get { return _segmentSpeakersCharacteristics; }
		}

		public SegmentChannelCollection SegmentChannels
		{
			get { return _segmentChannels; }
		}

		#endregion Collections

		#endregion Properties

		#region RedactionDiaries

		/// <summary>
		/// List of redaction diary entries stored in the native record; items are converted to and
		/// from their native struct on each access.
		/// </summary>
		public sealed class RedactionDiaryCollection : DisposableStructCollection<ANDiaryInformation, ANDiaryInformation_>
		{
			/// <summary>
			/// Seven native entry points back this list: count, get and set by index, add with an
			/// index result, insert, remove-at and clear. Each takes a record handle, so the list
			/// is addressed through the record rather than through a native object of its own.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetRedactionDiaryCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetRedactionDiary(HNObject hRecord, int index, out ANDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetRedactionDiary(HNObject hRecord, int index, [In] ref ANDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddRedactionDiary(HNObject hRecord, [In] ref ANDiaryInformation_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertRedactionDiary(HNObject hRecord, int index, [In] ref ANDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveRedactionDiaryAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearRedactionDiaries(HNObject hRecord);

			/// <summary>
			/// The constructor is internal, so only code in this assembly, such as the record
			/// constructor, creates instances. The owner goes to the base, and each hook below
			/// receives a record handle as its first argument.
			/// </summary>
			internal RedactionDiaryCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// These three delegate getters give the base collection its conversion routines for
			/// this list: ToStruct reads a native entry, Create builds one from a managed value,
			/// and Dispose frees it.
			/// </summary>
			protected override NTypes.NativeStructToStruct<ANDiaryInformation, ANDiaryInformation_> GetToStruct()
			{
				return ANDiaryInformation_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANDiaryInformation, ANDiaryInformation_> GetCreate()
			{
				return ANDiaryInformation_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANDiaryInformation_> GetDispose()
			{
				return ANDiaryInformation_.Dispose;
			}

			/// <summary>
			/// The index goes straight to the native call; this override does no range check of its
			/// own.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out ANDiaryInformation_ value)
			{
				return ANType11RecordGetRedactionDiary(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Overwrites the entry at index through the set entry point, whereas InsertNative
			/// takes the same parameters but goes to the insert entry point.
			/// </summary>
			protected override int SetNative(HNObject handle, int index, ref ANDiaryInformation_ value)
			{
				return ANType11RecordSetRedactionDiary(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANDiaryInformation_ value)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Adding goes through the native call that returns the new index, which
			/// SupportsAddWithOutIndex selects.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, ref ANDiaryInformation_ value, out int index)
			{
				return ANType11RecordAddRedactionDiary(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANDiaryInformation_ value)
			{
				return ANType11RecordInsertRedactionDiary(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANDiaryInformation_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count is read from the native record on every call and the wrapper stores
				// none, so the value always reflects the record at that moment.
				return ANType11RecordGetRedactionDiaryCount(handle, out value);
			}

			/// <summary>
			/// The native list exposes no capacity, so capacity access is not supported.
			/// </summary>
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
				return ANType11RecordRemoveRedactionDiaryAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Empties the list in one native call rather than removing entries one by one.
				return ANType11RecordClearRedactionDiaries(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			/// <summary>
			/// Tells the base collection to add through the index-returning native call.
			/// </summary>
			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

		/// <summary>
		/// Convenience overload that builds the diary entry from its parts; returns the index of
		/// the added entry.
		/// </summary>
		public int Add(uint segmentIdentifier, ushort[] trackChannelList, ulong relativeStartTime, ulong relativeEndTime, string comment)
			{
				// The argument order must match the ANDiaryInformation constructor: segment
				// identifier, track and channel list, start time, end time, comment. The call
				// resolves to the inherited Add that takes one struct, and its result is passed
				// back.
				return Add(new ANDiaryInformation(segmentIdentifier, trackChannelList, relativeStartTime, relativeEndTime, comment));
			}

			/// <summary>
			/// Builds the diary entry from its parts and inserts it at the given index.
			/// </summary>
			public void Insert(int index, uint segmentIdentifier, ushort[] trackChannelList, ulong relativeStartTime, ulong relativeEndTime, string comment)
			{
				Insert(index, new ANDiaryInformation(segmentIdentifier, trackChannelList, relativeStartTime, relativeEndTime, comment));
			}
		}

		#endregion RedactionDiaries

		#region DiscontinuityDiaries

		/// <summary>
		/// List of discontinuity diary entries in the native record, using the same diary struct as
		/// redactions.
		/// </summary>
		public sealed class DiscontinuityDiaryCollection : DisposableStructCollection<ANDiaryInformation, ANDiaryInformation_>
		{
			/// <summary>
			/// These mirror the redaction imports but use discontinuity entry points. Both lists
			/// store ANDiaryInformation_, so a mixed-up entry point here would compile yet touch
			/// the other list.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetDiscontinuityDiaryCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetDiscontinuityDiary(HNObject hRecord, int index, out ANDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetDiscontinuityDiary(HNObject hRecord, int index, [In] ref ANDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddDiscontinuityDiary(HNObject hRecord, [In] ref ANDiaryInformation_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertDiscontinuityDiary(HNObject hRecord, int index, [In] ref ANDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveDiscontinuityDiaryAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearDiscontinuityDiaries(HNObject hRecord);

			/// <summary>
			/// Created only by the record constructor; like its sibling lists, this class declares
			/// no fields of its own.
			/// </summary>
			internal DiscontinuityDiaryCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANDiaryInformation, ANDiaryInformation_> GetToStruct()
			{
				// Uses the same ToStruct, Create and Dispose routines as the redaction list, since
				// both lists hold ANDiaryInformation.
				return ANDiaryInformation_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANDiaryInformation, ANDiaryInformation_> GetCreate()
			{
				return ANDiaryInformation_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANDiaryInformation_> GetDispose()
			{
				return ANDiaryInformation_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANDiaryInformation_ value)
			{
				// The struct returned here is in native form; the Dispose routine supplied above
				// is the one that frees such structs.
				return ANType11RecordGetDiscontinuityDiary(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANDiaryInformation_ value)
			{
				return ANType11RecordSetDiscontinuityDiary(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANDiaryInformation_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANDiaryInformation_ value, out int index)
			{
				// The native add reports the new entry's index through index, and the part-based
				// Add below returns that value by way of the inherited Add.
				return ANType11RecordAddDiscontinuityDiary(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANDiaryInformation_ value)
			{
				return ANType11RecordInsertDiscontinuityDiary(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANDiaryInformation_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType11RecordGetDiscontinuityDiaryCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				// Capacity is not exposed for this list either, so both capacity hooks throw
				// NotSupportedException.
				throw new NotSupportedException();
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				// Removes one entry by position through the native remove-at call; the index is
				// forwarded without a check.
				return ANType11RecordRemoveDiscontinuityDiaryAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// One native call clears every discontinuity entry; the redaction list has its own
				// clear entry point and is not touched here.
				return ANType11RecordClearDiscontinuityDiaries(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}

		/// <summary>
		/// Builds a diary entry from its parts and returns the index it was added at.
		/// </summary>
		public int Add(uint segmentIdentifier, ushort[] trackChannelList, ulong relativeStartTime, ulong relativeEndTime, string comment)
			{
				// The entry is built first, so if the ANDiaryInformation constructor throws,
				// nothing reaches the native list.
				return Add(new ANDiaryInformation(segmentIdentifier, trackChannelList, relativeStartTime, relativeEndTime, comment));
			}

			/// <summary>
			/// Builds a diary entry from its parts and inserts it at the given index.
			/// </summary>
			public void Insert(int index, uint segmentIdentifier, ushort[] trackChannelList, ulong relativeStartTime, ulong relativeEndTime, string comment)
			{
				// The index is forwarded unchanged to the inherited Insert once the entry has been
				// built.
				Insert(index, new ANDiaryInformation(segmentIdentifier, trackChannelList, relativeStartTime, relativeEndTime, comment));
			}
		}

		#endregion DiscontinuityDiaries

		#region VocalContentDiaries

		/// <summary>
		/// List of vocal content diary entries; each item is a content diary struct converted on
		/// each access.
		/// </summary>
		public sealed class VocalContentDiaryCollection : DisposableStructCollection<ANContentDiaryInformation, ANContentDiaryInformation_>
		{
			/// <summary>
			/// Imports for the vocal content diary list. Its native struct,
			/// ANContentDiaryInformation_, is shared with the other content diary list, which has
			/// its own entry points.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetVocalContentDiaryCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetVocalContentDiary(HNObject hRecord, int index, out ANContentDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetVocalContentDiary(HNObject hRecord, int index, [In] ref ANContentDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddVocalContentDiary(HNObject hRecord, [In] ref ANContentDiaryInformation_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertVocalContentDiary(HNObject hRecord, int index, [In] ref ANContentDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveVocalContentDiaryAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearVocalContentDiaries(HNObject hRecord);

			/// <summary>
			/// Entries are added here only as ready ANContentDiaryInformation values through the
			/// inherited Add and Insert; the overloads that build an entry from parts belong to the
			/// two diary lists above.
			/// </summary>
			internal VocalContentDiaryCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANContentDiaryInformation, ANContentDiaryInformation_> GetToStruct()
			{
				// Conversion routines come from ANContentDiaryInformation_, not from the
				// ANDiaryInformation_ routines used by the redaction and discontinuity lists.
				return ANContentDiaryInformation_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANContentDiaryInformation, ANContentDiaryInformation_> GetCreate()
			{
				return ANContentDiaryInformation_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANContentDiaryInformation_> GetDispose()
			{
				return ANContentDiaryInformation_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANContentDiaryInformation_ value)
			{
				return ANType11RecordGetVocalContentDiary(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANContentDiaryInformation_ value)
			{
				// Replaces the vocal content entry at index; the struct arrives by ref, already in
				// native form.
				return ANType11RecordSetVocalContentDiary(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANContentDiaryInformation_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANContentDiaryInformation_ value, out int index)
			{
				// The out index from the native add is passed back unchanged.
				return ANType11RecordAddVocalContentDiary(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANContentDiaryInformation_ value)
			{
				return ANType11RecordInsertVocalContentDiary(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANContentDiaryInformation_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count covers the vocal content list only; other content diaries are counted
				// through their own entry point.
				return ANType11RecordGetVocalContentDiaryCount(handle, out value);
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
				return ANType11RecordRemoveVocalContentDiaryAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Clears only the vocal content diaries; the single vocal content field behind the
				// record's VocalContent property is reached through a different import.
				return ANType11RecordClearVocalContentDiaries(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		#endregion VocalContentDiaries

		#region OtherContentDiaries

		/// <summary>
		/// List of other content diary entries; shares the content diary struct with the vocal list
		/// but uses separate native calls.
		/// </summary>
		public sealed class OtherContentDiaryCollection : DisposableStructCollection<ANContentDiaryInformation, ANContentDiaryInformation_>
		{
			/// <summary>
			/// Same seven-call shape as the vocal list, but every entry point names the other
			/// content diaries, which keeps the two lists apart in the record.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetOtherContentDiaryCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetOtherContentDiary(HNObject hRecord, int index, out ANContentDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetOtherContentDiary(HNObject hRecord, int index, [In] ref ANContentDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddOtherContentDiary(HNObject hRecord, [In] ref ANContentDiaryInformation_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertOtherContentDiary(HNObject hRecord, int index, [In] ref ANContentDiaryInformation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveOtherContentDiaryAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearOtherContentDiaries(HNObject hRecord);

			/// <summary>
			/// Like the vocal list, this one accepts entries only through the inherited
			/// struct-based Add and Insert.
			/// </summary>
			internal OtherContentDiaryCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANContentDiaryInformation, ANContentDiaryInformation_> GetToStruct()
			{
				return ANContentDiaryInformation_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANContentDiaryInformation, ANContentDiaryInformation_> GetCreate()
			{
				return ANContentDiaryInformation_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANContentDiaryInformation_> GetDispose()
			{
				return ANContentDiaryInformation_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANContentDiaryInformation_ value)
			{
				// Reads from the other content diaries. Calling the vocal getter here would
				// compile unchanged, since both fill ANContentDiaryInformation_.
				return ANType11RecordGetOtherContentDiary(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANContentDiaryInformation_ value)
			{
				return ANType11RecordSetOtherContentDiary(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANContentDiaryInformation_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANContentDiaryInformation_ value, out int index)
			{
				// Adds to the other content diaries and returns the new entry's index through
				// index.
				return ANType11RecordAddOtherContentDiary(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANContentDiaryInformation_ value)
			{
				return ANType11RecordInsertOtherContentDiary(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANContentDiaryInformation_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// Counts the other content diaries only, reading the native count afresh each
				// time.
				return ANType11RecordGetOtherContentDiaryCount(handle, out value);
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
				return ANType11RecordRemoveOtherContentDiaryAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Clears the other content diaries; the OtherContent field on the record is set
				// through a separate import.
				return ANType11RecordClearOtherContentDiaries(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}

		#endregion OtherContentDiaries

		#region SegmentGeographicLocations
		
		/// <summary>
		/// List of segment geographic locations stored in the native record.
		/// </summary>
		public sealed class SegmentGeographicLocationCollection : DisposableStructCollection<ANSegmentGeographicLocation, ANSegmentGeographicLocation_>
		{
			/// <summary>
			/// Imports for the segment geographic location list, exchanged as
			/// ANSegmentGeographicLocation_. Nothing in this class compares the count with
			/// MaxSegmentGeographicLocationCount, 600000, before an entry is sent.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentGeographicLocationCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentGeographicLocation(HNObject hRecord, int index, out ANSegmentGeographicLocation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetSegmentGeographicLocation(HNObject hRecord, int index, [In] ref ANSegmentGeographicLocation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddSegmentGeographicLocation(HNObject hRecord, [In] ref ANSegmentGeographicLocation_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertSegmentGeographicLocation(HNObject hRecord, int index, [In] ref ANSegmentGeographicLocation_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveSegmentGeographicLocationAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearSegmentGeographicLocations(HNObject hRecord);

			internal SegmentGeographicLocationCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANSegmentGeographicLocation, ANSegmentGeographicLocation_> GetToStruct()
			{
				// Each entry converts through the routines of ANSegmentGeographicLocation_, its
				// native form.
				return ANSegmentGeographicLocation_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegmentGeographicLocation, ANSegmentGeographicLocation_> GetCreate()
			{
				return ANSegmentGeographicLocation_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegmentGeographicLocation_> GetDispose()
			{
				return ANSegmentGeographicLocation_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANSegmentGeographicLocation_ value)
			{
				// The index is forwarded as given to the native getter.
				return ANType11RecordGetSegmentGeographicLocation(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegmentGeographicLocation_ value)
			{
				return ANType11RecordSetSegmentGeographicLocation(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegmentGeographicLocation_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegmentGeographicLocation_ value, out int index)
			{
				// The native add hands back the position of the new location through index.
				return ANType11RecordAddSegmentGeographicLocation(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegmentGeographicLocation_ value)
			{
				return ANType11RecordInsertSegmentGeographicLocation(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegmentGeographicLocation_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count is read from the native record each time this hook runs.
				return ANType11RecordGetSegmentGeographicLocationCount(handle, out value);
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
				return ANType11RecordRemoveSegmentGeographicLocationAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Removes every geographic location entry in one call.
				return ANType11RecordClearSegmentGeographicLocations(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}
		#endregion SegmentGeographicLocations

		#region SegmentQualityBlocks
		
		/// <summary>
		/// List of segment quality blocks stored in the native record.
		/// </summary>
		public sealed class SegmentQualityBlockCollection : DisposableStructCollection<ANSegmentQualityBlock, ANSegmentQualityBlock_>
		{
			/// <summary>
			/// Imports for segment quality blocks; nothing in this class compares the count with
			/// MaxSegmentQualityBlockCount, 9, before adding or inserting.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentQualityBlockCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentQualityBlock(HNObject hRecord, int index, out ANSegmentQualityBlock_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetSegmentQualityBlock(HNObject hRecord, int index, [In] ref ANSegmentQualityBlock_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddSegmentQualityBlock(HNObject hRecord, [In] ref ANSegmentQualityBlock_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertSegmentQualityBlock(HNObject hRecord, int index, [In] ref ANSegmentQualityBlock_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveSegmentQualityBlockAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearSegmentQualityBlocks(HNObject hRecord);

			internal SegmentQualityBlockCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANSegmentQualityBlock, ANSegmentQualityBlock_> GetToStruct()
			{
				// Each entry converts through the ToStruct, Create and Dispose routines of
				// ANSegmentQualityBlock_.
				return ANSegmentQualityBlock_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegmentQualityBlock, ANSegmentQualityBlock_> GetCreate()
			{
				return ANSegmentQualityBlock_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegmentQualityBlock_> GetDispose()
			{
				return ANSegmentQualityBlock_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANSegmentQualityBlock_ value)
			{
				return ANType11RecordGetSegmentQualityBlock(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegmentQualityBlock_ value)
			{
				// Overwrites a quality block by index; insertion goes through its own entry point
				// below.
				return ANType11RecordSetSegmentQualityBlock(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegmentQualityBlock_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegmentQualityBlock_ value, out int index)
			{
				// Reports the new block's index through index.
				return ANType11RecordAddSegmentQualityBlock(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegmentQualityBlock_ value)
			{
				return ANType11RecordInsertSegmentQualityBlock(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegmentQualityBlock_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType11RecordGetSegmentQualityBlockCount(handle, out value);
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
				return ANType11RecordRemoveSegmentQualityBlockAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Clears all quality blocks in one native call.
				return ANType11RecordClearSegmentQualityBlocks(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}
		#endregion SegmentQualityBlocks

		#region SegmentProcessingPriorities
		
		/// <summary>
		/// List of segment processing priorities stored in the native record.
		/// </summary>
		public sealed class SegmentProcessingPriorityCollection : DisposableStructCollection<ANSegmentProcessingPriority, ANSegmentProcessingPriority_>
		{
			/// <summary>
			/// Imports for segment processing priorities; as with quality blocks, the 9-entry
			/// MaxSegmentProcessingPriorityCount is not checked in this class.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentProcessingPriorityCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentProcessingPriority(HNObject hRecord, int index, out ANSegmentProcessingPriority_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetSegmentProcessingPriority(HNObject hRecord, int index, [In] ref ANSegmentProcessingPriority_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddSegmentProcessingPriority(HNObject hRecord, [In] ref ANSegmentProcessingPriority_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertSegmentProcessingPriority(HNObject hRecord, int index, [In] ref ANSegmentProcessingPriority_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveSegmentProcessingPriorityAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearSegmentProcessingPriorities(HNObject hRecord);

			internal SegmentProcessingPriorityCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANSegmentProcessingPriority, ANSegmentProcessingPriority_> GetToStruct()
			{
				// Entries convert through the routines of ANSegmentProcessingPriority_.
				return ANSegmentProcessingPriority_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegmentProcessingPriority, ANSegmentProcessingPriority_> GetCreate()
			{
				return ANSegmentProcessingPriority_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegmentProcessingPriority_> GetDispose()
			{
				return ANSegmentProcessingPriority_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANSegmentProcessingPriority_ value)
			{
				// Gets the priority entry at index; this override does no range check.
				return ANType11RecordGetSegmentProcessingPriority(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegmentProcessingPriority_ value)
			{
				return ANType11RecordSetSegmentProcessingPriority(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegmentProcessingPriority_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegmentProcessingPriority_ value, out int index)
			{
				return ANType11RecordAddSegmentProcessingPriority(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegmentProcessingPriority_ value)
			{
				return ANType11RecordInsertSegmentProcessingPriority(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegmentProcessingPriority_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count comes straight from the native priority list.
				return ANType11RecordGetSegmentProcessingPriorityCount(handle, out value);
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
				return ANType11RecordRemoveSegmentProcessingPriorityAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Clears all processing priority entries in one call.
				return ANType11RecordClearSegmentProcessingPriorities(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}
		#endregion SegmentProcessingPriorities

		#region SegmentContentDescriptions
		
		/// <summary>
		/// List of segment content descriptions stored in the native record.
		/// </summary>
		public sealed class SegmentContentDescriptionCollection : DisposableStructCollection<ANSegmentContentDescription, ANSegmentContentDescription_>
		{
			/// <summary>
			/// Imports for segment content descriptions, exchanged as ANSegmentContentDescription_;
			/// MaxSegmentContentDescriptionCount is not checked before adding.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentContentDescriptionCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentContentDescription(HNObject hRecord, int index, out ANSegmentContentDescription_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetSegmentContentDescription(HNObject hRecord, int index, [In] ref ANSegmentContentDescription_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddSegmentContentDescription(HNObject hRecord, [In] ref ANSegmentContentDescription_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertSegmentContentDescription(HNObject hRecord, int index, [In] ref ANSegmentContentDescription_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveSegmentContentDescriptionAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearSegmentContentDescriptions(HNObject hRecord);

			internal SegmentContentDescriptionCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANSegmentContentDescription, ANSegmentContentDescription_> GetToStruct()
			{
				// Entries convert through the routines of ANSegmentContentDescription_.
				return ANSegmentContentDescription_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegmentContentDescription, ANSegmentContentDescription_> GetCreate()
			{
				return ANSegmentContentDescription_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegmentContentDescription_> GetDispose()
			{
				return ANSegmentContentDescription_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANSegmentContentDescription_ value)
			{
				// Reads the description at index in native form; freeing it uses the Dispose
				// routine supplied above.
				return ANType11RecordGetSegmentContentDescription(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegmentContentDescription_ value)
			{
				return ANType11RecordSetSegmentContentDescription(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegmentContentDescription_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegmentContentDescription_ value, out int index)
			{
				// The native add returns the new description's index through index.
				return ANType11RecordAddSegmentContentDescription(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegmentContentDescription_ value)
			{
				return ANType11RecordInsertSegmentContentDescription(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegmentContentDescription_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return ANType11RecordGetSegmentContentDescriptionCount(handle, out value);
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
				return ANType11RecordRemoveSegmentContentDescriptionAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Removes all content descriptions in one call.
				return ANType11RecordClearSegmentContentDescriptions(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}
		#endregion SegmentContentDescriptions

		#region SegmentSpeakersCharacteristics
		
		/// <summary>
		/// List of per-segment speaker characteristics stored in the native record.
		/// </summary>
		public sealed class SegmentSpeakerCharacteristicsCollection : DisposableStructCollection<ANSegmentSpeakerCharacteristics, ANSegmentSpeakerCharacteristics_>
		{
			/// <summary>
			/// Imports for per-segment speaker characteristics; limits such as
			/// MaxSpeakerCharacteristicsSpeakerCount are not checked in this class.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentSpeakerCharacteristicsCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentSpeakerCharacteristics(HNObject hRecord, int index, out ANSegmentSpeakerCharacteristics_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetSegmentSpeakerCharacteristics(HNObject hRecord, int index, [In] ref ANSegmentSpeakerCharacteristics_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddSegmentSpeakerCharacteristics(HNObject hRecord, [In] ref ANSegmentSpeakerCharacteristics_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertSegmentSpeakerCharacteristics(HNObject hRecord, int index, [In] ref ANSegmentSpeakerCharacteristics_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveSegmentSpeakerCharacteristicsAt(HNObject hRecord, int index);

			/// <summary>
			/// This clear entry point is spelled with Speakers while the other six use Speaker.
			/// DllImport binds by method name when no EntryPoint is given, so the spelling must
			/// match the native export exactly.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearSegmentSpeakersCharacteristics(HNObject hRecord);

			internal SegmentSpeakerCharacteristicsCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANSegmentSpeakerCharacteristics, ANSegmentSpeakerCharacteristics_> GetToStruct()
			{
				// Entries convert through the routines of ANSegmentSpeakerCharacteristics_.
				return ANSegmentSpeakerCharacteristics_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegmentSpeakerCharacteristics, ANSegmentSpeakerCharacteristics_> GetCreate()
			{
				return ANSegmentSpeakerCharacteristics_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegmentSpeakerCharacteristics_> GetDispose()
			{
				return ANSegmentSpeakerCharacteristics_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANSegmentSpeakerCharacteristics_ value)
			{
				// Gets the characteristics entry at index; the index is forwarded unchecked.
				return ANType11RecordGetSegmentSpeakerCharacteristics(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegmentSpeakerCharacteristics_ value)
			{
				return ANType11RecordSetSegmentSpeakerCharacteristics(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegmentSpeakerCharacteristics_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegmentSpeakerCharacteristics_ value, out int index)
			{
				// The native add reports the new entry's index through index.
				return ANType11RecordAddSegmentSpeakerCharacteristics(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegmentSpeakerCharacteristics_ value)
			{
				return ANType11RecordInsertSegmentSpeakerCharacteristics(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegmentSpeakerCharacteristics_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count is read from the native list on every call.
				return ANType11RecordGetSegmentSpeakerCharacteristicsCount(handle, out value);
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
				return ANType11RecordRemoveSegmentSpeakerCharacteristicsAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Calls the Speakers-spelled clear import declared above, removing every
				// characteristics entry at once.
				return ANType11RecordClearSegmentSpeakersCharacteristics(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}
		#endregion SegmentSpeakersCharacteristics

		#region SegmentChannels
		
		/// <summary>
		/// List of segment channels stored in the native record.
		/// </summary>
		public sealed class SegmentChannelCollection : DisposableStructCollection<ANSegmentChannel, ANSegmentChannel_>
		{
			/// <summary>
			/// Imports for segment channels, the last of the ten lists bound to the record.
			/// </summary>
			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentChannelCount(HNObject hRecord, out int value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordGetSegmentChannel(HNObject hRecord, int index, out ANSegmentChannel_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordSetSegmentChannel(HNObject hRecord, int index, [In] ref ANSegmentChannel_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordAddSegmentChannel(HNObject hRecord, [In] ref ANSegmentChannel_ value, out int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordInsertSegmentChannel(HNObject hRecord, int index, [In] ref ANSegmentChannel_ value);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordRemoveSegmentChannelAt(HNObject hRecord, int index);

			[DllImport("NBiometrics", CallingConvention = CallingConvention.StdCall)]
			private static extern int ANType11RecordClearSegmentChannels(HNObject hRecord);

			/// <summary>
			/// Created once by the record constructor and returned by the SegmentChannels property.
			/// </summary>
			internal SegmentChannelCollection(ANType11Record owner)
				: base(owner)
			{
			}

			protected override Func<NObject, object> GetObjectToCollection()
			{
				throw new NotImplementedException();
			}

			protected override NTypes.NativeStructToStruct<ANSegmentChannel, ANSegmentChannel_> GetToStruct()
			{
				// Entries convert through the routines of ANSegmentChannel_.
				return ANSegmentChannel_.ToStruct;
			}

			protected override NTypes.CreateNativeStruct<ANSegmentChannel, ANSegmentChannel_> GetCreate()
			{
				return ANSegmentChannel_.Create;
			}

			protected override NTypes.DisposeNativeStruct<ANSegmentChannel_> GetDispose()
			{
				return ANSegmentChannel_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out ANSegmentChannel_ value)
			{
				// Reads the channel at index in native form; the index goes to the native call
				// unchecked.
				return ANType11RecordGetSegmentChannel(handle, index, out value);
			}

			protected override int GetAllNative(HNObject handle, IntPtr arValues, int valuesLength)
			{
				throw new NotImplementedException();
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arValues, out int valueCount)
			{
				throw new NotImplementedException();
			}

			protected override int SetNative(HNObject handle, int index, ref ANSegmentChannel_ value)
			{
				// Overwrites the channel at index; inserting a new channel goes through
				// InsertNative instead.
				return ANType11RecordSetSegmentChannel(handle, index, ref value);
			}

			protected override int AddNative(HNObject handle, ref ANSegmentChannel_ value)
			{
				throw new NotImplementedException();
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref ANSegmentChannel_ value, out int index)
			{
				// The native add returns the new channel's index through index.
				return ANType11RecordAddSegmentChannel(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref ANSegmentChannel_ value)
			{
				return ANType11RecordInsertSegmentChannel(handle, index, ref value);
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref ANSegmentChannel_ value, out int index)
			{
				throw new NotImplementedException();
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				// The count is read from the native record each time and is not kept in the
				// wrapper.
				return ANType11RecordGetSegmentChannelCount(handle, out value);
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
				// Removes the single channel at index through the native remove-at call.
				return ANType11RecordRemoveSegmentChannelAt(handle, index);
			}

			protected override int RemoveRangeNative(HNObject handle, int index, int count)
			{
				throw new NotImplementedException();
			}

			protected override int ClearNative(HNObject handle)
			{
				// Clears every segment channel in one native call.
				return ANType11RecordClearSegmentChannels(handle);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				throw new NotImplementedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				get { return true; }
			}
		}
		#endregion SegmentChannels
	}
}
