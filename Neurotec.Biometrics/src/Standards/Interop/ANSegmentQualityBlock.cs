/*
 * Marshals biometric-standard record parts between managed value types and the layouts that the
 * native NBiometrics library reads and writes. Each struct whose name ends in an underscore
 * mirrors one native struct field by field: strings and lists are held as raw handles, and numbers
 * and enums are held as plain values. Create turns a managed value into the native form by
 * wrapping its strings and arrays in short-lived objects and calling the library's create
 * function. ToStruct reads a native instance back into a new managed value, and Dispose passes the
 * instance to the library's dispose function, so Create and Dispose bracket a native instance's
 * life.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Collections;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Text;

namespace Neurotec.Biometrics.Standards.Interop
{
	#region Structs

	/// <summary>
	/// Native mirror of a segment quality block. C# structs default to sequential layout, so the
	/// marshaler reads these fields in declaration order; their order and types must match the
	/// native struct, and reordering or resizing one field shifts every field after it.
	/// </summary>
	public struct ANSegmentQualityBlock_
	{
		/// <summary>
		/// Handle to a native array of segment identifiers; ToStruct reads it as a uint array, and
		/// Create fills it from a temporary NArray.
		/// </summary>
		public IntPtr hSegmentIdentifierList;
		/// <summary>
		/// A single byte, so a score is limited to 0..255 on both the managed and native side.
		/// </summary>
		public byte score;
        public ushort algorithmVendorId;
        public ushort algorithmProductId;
        /// <summary>
        /// Handle to a native string, read back through an HNString wrapper.
        /// </summary>
        public IntPtr hComment;

		/// <summary>
		/// Receives handles for the list and the comment, writes the filled struct to value, and
		/// returns a status code that Create passes to NResult.Check.
		/// </summary>
		[DllImport("NBiometrics")]
        private static extern int ANSegmentQualityBlockCreateN(HNObject hSegmentIdentifierList, byte score, UInt16 algorithmVendorId, UInt16 algorithmProductId, HNString hComment, out ANSegmentQualityBlock_ value);

		/// <summary>
		/// Takes the struct by reference, so the library receives the same handles that
		/// ANSegmentQualityBlockCreateN wrote.
		/// </summary>
		[DllImport("NBiometrics")]
        private static extern int ANSegmentQualityBlockDispose([In] ref ANSegmentQualityBlock_ value);

		/// <summary>
		/// Builds a managed block from the native fields. The NArray wrapper around the list handle
		/// lives only inside the using block, so the identifiers are converted with ToUInt32Array
		/// before the wrapper is disposed. If FromHandle yields null, the null-conditional operator
		/// passes a null identifier array instead of throwing. The comment handle is wrapped in an
		/// HNString, with false as the second argument, and converted to a managed string.
		/// </summary>
		public static ANSegmentQualityBlock ToStruct(ref ANSegmentQualityBlock_ value)
		{
			using (NArray segmentIdentifierList = NObject.FromHandle<NArray>(value.hSegmentIdentifierList, false, false))
			{
				return new ANSegmentQualityBlock(segmentIdentifierList?.ToUInt32Array(), value.score, value.algorithmVendorId, value.algorithmProductId, new HNString(value.hComment, false).ToString());
			}
		}

		/// <summary>
		/// Fills v through the native create call, using a temporary NStringWrapper for the comment
		/// and a temporary NArray built from SegmentIdentifierList. The using statements dispose
		/// both in reverse order when the block exits, whether the call succeeds or NResult.Check
		/// throws, so they exist only for the length of the call.
		/// </summary>
		public static void Create(ANSegmentQualityBlock value, out ANSegmentQualityBlock_ v)
		{
			using (var commentWrapper = new NStringWrapper(value.Comment))
			using (var segmentIdentifierList = NArray.FromArray(value.SegmentIdentifierList))
            {
                // Vendor and product ids are both ushort and sit next to each other, so swapping
                // them would still compile; the argument order must follow the extern signature.
                NResult.Check(ANSegmentQualityBlockCreateN(NObject.ToHandle(segmentIdentifierList), value.Score, value.AlgorithmVendorId, value.AlgorithmProductId, (HNString)commentWrapper, out v));
            }
		}

		/// <summary>
		/// Releases the native instance and passes the returned status to NResult.Check.
		/// </summary>
		public static void Dispose(ref ANSegmentQualityBlock_ value)
		{
			NResult.Check(ANSegmentQualityBlockDispose(ref value));
		}
	}

	/// <summary>
	/// Same pattern as the quality block, but with only an identifier list and a one-byte priority;
	/// with no string field, Create needs no NStringWrapper.
	/// </summary>
	public struct ANSegmentProcessingPriority_
	{
		public IntPtr hSegmentIdentifierList;
		public byte priority;

		[DllImport("NBiometrics")]
		private static extern int ANSegmentProcessingPriorityCreate(HNObject hSegmentIdentifierList, byte priority, out ANSegmentProcessingPriority_ value);
		
		[DllImport("NBiometrics")]
		private static extern int ANSegmentProcessingPriorityDispose([In] ref ANSegmentProcessingPriority_ value);

		/// <summary>
		/// The identifier handle is converted to a uint array inside the using block; a null
		/// FromHandle result becomes a null list.
		/// </summary>
		public static ANSegmentProcessingPriority ToStruct(ref ANSegmentProcessingPriority_ value)
		{
			using (NArray segmentIdentifierList = NObject.FromHandle<NArray>(value.hSegmentIdentifierList, false, false))
			{
				return new ANSegmentProcessingPriority(segmentIdentifierList?.ToUInt32Array(), value.priority);
			}
		}

		/// <summary>
		/// The NArray exists only for the native call and is disposed when the block exits.
		/// </summary>
		public static void Create(ANSegmentProcessingPriority value, out ANSegmentProcessingPriority_ v)
		{
			using (var segmentIdentifierList = NArray.FromArray(value.SegmentIdentifierList))
			{
				NResult.Check(ANSegmentProcessingPriorityCreate(NObject.ToHandle(segmentIdentifierList), value.Priority, out v));
			}
		}

		public static void Dispose(ref ANSegmentProcessingPriority_ value)
		{
			NResult.Check(ANSegmentProcessingPriorityDispose(ref value));
		}
	}

	/// <summary>
	/// One list handle followed by eight string handles. All eight strings have the same type, so
	/// their order must stay the same in the field list, the extern, ToStruct and Create; a
	/// mismatch compiles but silently swaps texts.
	/// </summary>
	public struct ANSegmentContentDescription_
	{
		public IntPtr hSegmentIdentifierList;
		public IntPtr hTranscriptText;
		public IntPtr hTranscriptLanguage;
		public IntPtr hPhoneticTranscriptText;
		public IntPtr hPhoneticTranscriptConvention;
		public IntPtr hTranslationText;
		public IntPtr hTranslationLanguage;
		public IntPtr hContentComment;
		public IntPtr hTranscriptAuthorityComment;

		[DllImport("NBiometrics")]
        private static extern int ANSegmentContentDescriptionCreateN(HNObject hSegmentIdentifierList, HNString hTranscriptText, HNString hTranscriptLanguage, HNString hPhoneticTranscriptText, HNString hPhoneticTranscriptConvention, HNString hTranslationText, HNString hTranslationLanguage, HNString hContentComment, HNString hTranscriptAuthorityComment, out ANSegmentContentDescription_ value);

		[DllImport("NBiometrics")]
        private static extern int ANSegmentContentDescriptionDispose([In] ref ANSegmentContentDescription_ value);

		/// <summary>
		/// Each string handle gets its own HNString wrapper and ToString call, and the constructor
		/// arguments follow field order.
		/// </summary>
		public static ANSegmentContentDescription ToStruct(ref ANSegmentContentDescription_ value)
		{
			using (NArray segmentIdentifierList = NObject.FromHandle<NArray>(value.hSegmentIdentifierList, false, false))
			{
				return new ANSegmentContentDescription(segmentIdentifierList?.ToUInt32Array(), new HNString(value.hTranscriptText, false).ToString(), new HNString(value.hTranscriptLanguage, false).ToString(), new HNString(value.hPhoneticTranscriptText, false).ToString(), new HNString(value.hPhoneticTranscriptConvention, false).ToString(), new HNString(value.hTranslationText, false).ToString(), new HNString(value.hTranslationLanguage, false).ToString(), new HNString(value.hContentComment, false).ToString(), new HNString(value.hTranscriptAuthorityComment, false).ToString());
			}
		}

		/// <summary>
		/// Nine stacked using statements create eight string wrappers and the array before the
		/// single native call. If a later constructor throws, the wrappers already built are still
		/// disposed. After the call, all nine are disposed in reverse order.
		/// </summary>
		public static void Create(ANSegmentContentDescription value, out ANSegmentContentDescription_ v)
		{
			using (var transcriptTextWrapper = new NStringWrapper(value.TranscriptText))
			using (var transcriptLanguageWrapper = new NStringWrapper(value.TranscriptLanguage))
			using (var phoneticTranscriptTextWrapper = new NStringWrapper(value.PhoneticTranscriptText))
			using (var phoneticTranscriptConventionWrapper = new NStringWrapper(value.PhoneticTranscriptConvention))
			using (var translationTextWrapper = new NStringWrapper(value.TranslationText))
			using (var translationLanguageWrapper = new NStringWrapper(value.TranslationLanguage))
			using (var contentCommentWrapper = new NStringWrapper(value.ContentComment))
			using (var transcriptAuthorityCommentWrapper = new NStringWrapper(value.TranscriptAuthorityComment))
			using (var segmentIdentifierList = NArray.FromArray(value.SegmentIdentifierList))
            {
                // Every string argument here is an HNString, so the compiler cannot catch a
                // swapped pair; keep this order aligned with the extern declaration.
                NResult.Check(ANSegmentContentDescriptionCreateN(NObject.ToHandle(segmentIdentifierList), (HNString)transcriptTextWrapper, (HNString)transcriptLanguageWrapper, (HNString)phoneticTranscriptTextWrapper, (HNString)phoneticTranscriptConventionWrapper, (HNString)translationTextWrapper, (HNString)translationLanguageWrapper, (HNString)contentCommentWrapper, (HNString)transcriptAuthorityCommentWrapper, out v));
            }
		}

		public static void Dispose(ref ANSegmentContentDescription_ value)
		{
			NResult.Check(ANSegmentContentDescriptionDispose(ref value));
		}
	}

	/// <summary>
	/// Holds three list handles, four string handles, several sbyte scales and enum fields. The
	/// three lists carry different element types, and ToStruct reads them back as uint, ushort and
	/// int arrays respectively.
	/// </summary>
	public struct ANSegmentSpeakerCharacteristics_
	{
		public IntPtr hSegmentIdentifierList;
		public IntPtr hSpeakerList;
		public IntPtr hType2RecordReferenceList;
		/// <summary>
		/// Signed bytes, so these scale fields range from -128 to 127.
		/// </summary>
		public sbyte impairmentLevel;
		public IntPtr hSpokenLanguage;
		public sbyte languageProficiency;
		public ANSpeechStyleDescription speechStyle;
		public sbyte intelligibilityScale;
		public sbyte familiarityDegree;
		public IntPtr hHealthComment;
		public ANEmotionalState emotionalState;
		public sbyte vocalEffortScale;
		public ANVocalStyle vocalStyle;
		public ANRecordingAwareness recordingAwareness;
		public IntPtr hScriptText;
		public IntPtr hComment;

		[DllImport("NBiometrics")]
        private static extern int ANSegmentSpeakerCharacteristicsCreateN(HNObject hSegmentIdentifierList, HNObject hSpeakerList, HNObject hType2RecordReferenceList, sbyte impairmentLevel, HNString hSpokenLanguage, sbyte languageProficiency, ANSpeechStyleDescription speechStyle, sbyte intelligibilityScale, sbyte familiarityDegree, HNString hHealthComment, ANEmotionalState emotionalState, sbyte vocalEffortScale, ANVocalStyle vocalStyle, ANRecordingAwareness subjectRecordingAwareness, HNString hScriptText, HNString hComment, out ANSegmentSpeakerCharacteristics_ value);

		[DllImport("NBiometrics")]
        private static extern int ANSegmentSpeakerCharacteristicsDispose([In] ref ANSegmentSpeakerCharacteristics_ value);

		/// <summary>
		/// Opens one NArray wrapper per list and converts them with ToUInt32Array, ToUInt16Array
		/// and ToInt32Array; choosing the wrong conversion would misread the element width. Each
		/// list becomes null on its own when its FromHandle result is null.
		/// </summary>
		public static ANSegmentSpeakerCharacteristics ToStruct(ref ANSegmentSpeakerCharacteristics_ value)
		{
			using (NArray segmentIdentifierList = NObject.FromHandle<NArray>(value.hSegmentIdentifierList, false, false))
			using (NArray speakerList = NObject.FromHandle<NArray>(value.hSpeakerList, false, false))
			using (NArray type2RecordReferenceList = NObject.FromHandle<NArray>(value.hType2RecordReferenceList, false, false))
			{
				return new ANSegmentSpeakerCharacteristics(segmentIdentifierList?.ToUInt32Array(), speakerList?.ToUInt16Array(), type2RecordReferenceList?.ToInt32Array(), value.impairmentLevel, new HNString(value.hSpokenLanguage, false).ToString(), value.languageProficiency, value.speechStyle, value.intelligibilityScale, value.familiarityDegree, new HNString(value.hHealthComment, false).ToString(), value.emotionalState, value.vocalEffortScale, value.vocalStyle, value.recordingAwareness, new HNString(value.hScriptText, false).ToString(), new HNString(value.hComment, false).ToString());
			}
		}

		/// <summary>
		/// Builds four string wrappers and three temporary arrays before the single native call;
		/// all seven are disposed together when the block exits.
		/// </summary>
		public static void Create(ANSegmentSpeakerCharacteristics value, out ANSegmentSpeakerCharacteristics_ v)
		{
			using (var spokenLanguageWrapper = new NStringWrapper(value.SpokenLanguage))
			using (var healthCommentWrapper = new NStringWrapper(value.HealthComment))
			using (var scriptTextWrapper = new NStringWrapper(value.ScriptText))
			using (var commentWrapper = new NStringWrapper(value.Comment))
			using (var segmentIdentifierList = NArray.FromArray(value.SegmentIdentifierList))
			using (var speakerList = NArray.FromArray(value.SpeakerList))
			using (var type2RecordReferenceList = NArray.FromArray(value.Type2RecordReferenceList))
            {
                // Intelligibility scale and familiarity degree are adjacent sbyte arguments, as
                // are several enums, so a swap would compile silently; the order must match the
                // extern.
                NResult.Check(ANSegmentSpeakerCharacteristicsCreateN(NObject.ToHandle(segmentIdentifierList), NObject.ToHandle(speakerList), NObject.ToHandle(type2RecordReferenceList), value.ImpairmentLevel, (HNString)spokenLanguageWrapper, value.LanguageProficiency, value.SpeechStyle, value.IntelligibilityScale, value.FamiliarityDegree, (HNString)healthCommentWrapper, value.EmotionalState, value.VocalEffortScale, value.VocalStyle, value.RecordingAwareness, (HNString)scriptTextWrapper, (HNString)commentWrapper, out v));
            }
		}

		public static void Dispose(ref ANSegmentSpeakerCharacteristics_ value)
		{
			NResult.Check(ANSegmentSpeakerCharacteristicsDispose(ref value));
		}
	}

	/// <summary>
	/// Segment channel: an identifier list, capture-device and microphone enums, an int transducer
	/// distance, an acquisition source type and three string handles.
	/// </summary>
	public struct ANSegmentChannel_
	{
		public IntPtr hSegmentIdentifierList;
		public ANAudioCaptureDevice audioCaptureDevice;
		public ANMicrophoneType microphoneType;
		public IntPtr hCaptureEnvironmentDescription;
		public int transducerDistance;
		public ANAcquisitionSourceType acquisitionSourceType;
		public IntPtr hVoiceModificationDescription;
		public IntPtr hComment;

		[DllImport("NBiometrics")]
        private static extern int ANSegmentChannelCreateN(HNObject hSegmentIdentifierList, ANAudioCaptureDevice audioCaptureDevice, ANMicrophoneType microphoneType, HNString hCaptureEnvironmentDescription, int transducerDistance, ANAcquisitionSourceType acquisitionSourceType, HNString hVoiceModificationDescription, HNString hComment, out ANSegmentChannel_ value);

		[DllImport("NBiometrics")]
        private static extern int ANSegmentChannelDispose([In] ref ANSegmentChannel_ value);

		/// <summary>
		/// Converts the list inside the using block, then reads the three strings from their
		/// handles.
		/// </summary>
		public static ANSegmentChannel ToStruct(ref ANSegmentChannel_ value)
		{
			using (NArray segmentIdentifierList = NObject.FromHandle<NArray>(value.hSegmentIdentifierList, false, false))
			{
				return new ANSegmentChannel(segmentIdentifierList?.ToUInt32Array(), value.audioCaptureDevice, value.microphoneType, new HNString(value.hCaptureEnvironmentDescription, false).ToString(), value.transducerDistance, value.acquisitionSourceType, new HNString(value.hVoiceModificationDescription, false).ToString(), new HNString(value.hComment, false).ToString());
			}
		}

		/// <summary>
		/// Three string wrappers and one array are kept alive only for the native create call.
		/// </summary>
		public static void Create(ANSegmentChannel value, out ANSegmentChannel_ v)
		{
			using (var captureEnvironmentDescriptionWrapper = new NStringWrapper(value.CaptureEnvironmentDescription))
			using (var voiceModificationDescriptionWrapper = new NStringWrapper(value.VoiceModificationDescription))
			using (var commentWrapper = new NStringWrapper(value.Comment))
			using (var segmentIdentifierList = NArray.FromArray(value.SegmentIdentifierList))
            {
                NResult.Check(ANSegmentChannelCreateN(NObject.ToHandle(segmentIdentifierList), value.AudioCaptureDevice, value.MicrophoneType, (HNString)captureEnvironmentDescriptionWrapper, value.TransducerDistance, value.AcquisitionSourceType, (HNString)voiceModificationDescriptionWrapper, (HNString)commentWrapper, out v));
            }
		}

		public static void Dispose(ref ANSegmentChannel_ value)
		{
			NResult.Check(ANSegmentChannelDispose(ref value));
		}
	}

	/// <summary>
	/// Apart from the comment, every field is a value. Points A and B are stored as four separate
	/// ints in X, Y order.
	/// </summary>
	public struct ANResolutionMethod_
	{
		public ANResolutionDetermination resolutionDetermination;
		public int scaleLength;
		public ANMeasurementUnits scaleUnits;
		public int pointAX;
		public int pointAY;
		public int pointBX;
		public int pointBY;
		public IntPtr hComment;

		[DllImport("NBiometrics")]
        private static extern int ANResolutionMethodCreateN(ANResolutionDetermination resolutionDetermination, int scaleLength, ANMeasurementUnits scaleUnits, int pointAX, int pointAY, int pointBX, int pointBY, HNString hComment, out ANResolutionMethod_ theValue);
		
		[DllImport("NBiometrics")]
        private static extern int ANResolutionMethodDispose([In] ref ANResolutionMethod_ value);

		/// <summary>
		/// There are no arrays, so no using block is needed; the only handle to wrap is the
		/// comment.
		/// </summary>
		public static ANResolutionMethod ToStruct(ref ANResolutionMethod_ value)
		{
			return new ANResolutionMethod(value.resolutionDetermination, value.scaleLength, value.scaleUnits, value.pointAX, value.pointAY, value.pointBX, value.pointBY, new HNString(value.hComment, false).ToString());
		}

		public static void Create(ANResolutionMethod value, out ANResolutionMethod_ v)
		{
			using (var commentWrapper = new NStringWrapper(value.Comment))
            {
                // PointAX, PointAY, PointBX and PointBY are all ints in a fixed sequence, so
                // keeping them in the extern's order matters because a swap would still compile.
                NResult.Check(ANResolutionMethodCreateN(value.ResolutionDetermination, value.ScaleLength, value.ScaleUnits, value.PointAX, value.PointAY, value.PointBX, value.PointBY, (HNString)commentWrapper, out v));
            }
		}

		public static void Dispose(ref ANResolutionMethod_ value)
		{
			NResult.Check(ANResolutionMethodDispose(ref value));
		}
	}

	/// <summary>
	/// Charset entry: an int index plus name and version string handles.
	/// </summary>
	public struct ANCharset_
	{
		public int index;
		public IntPtr hName;
		public IntPtr hVersion;

		[DllImport("NBiometrics")]
        private static extern int ANCharsetCreateN(int index, HNString hName, HNString hVersion, out ANCharset_ value);
		
		[DllImport("NBiometrics")]
        private static extern int ANCharsetDispose([In] ref ANCharset_ value);

		/// <summary>
		/// Reads the index directly and wraps the two string handles.
		/// </summary>
		public static ANCharset ToStruct(ref ANCharset_ value)
		{
			return new ANCharset(value.index, new HNString(value.hName, false).ToString(), new HNString(value.hVersion, false).ToString());
		}

		/// <summary>
		/// The two wrappers live only for the native call, and the index is passed as a value.
		/// </summary>
		public static void Create(ANCharset value, out ANCharset_ v)
		{
			using (var nameWrapper = new NStringWrapper(value.Name))
			using (var versionWrapper = new NStringWrapper(value.Version))
            {
                NResult.Check(ANCharsetCreateN(value.Index, (HNString)nameWrapper, (HNString)versionWrapper, out v));
            }
		}

		public static void Dispose(ref ANCharset_ value)
		{
			NResult.Check(ANCharsetDispose(ref value));
		}
	}

	/// <summary>
	/// Domain entry holding only name and version string handles.
	/// </summary>
	public struct ANDomain_
	{
		public IntPtr hName;
		public IntPtr hVersion;

		[DllImport("NBiometrics")]
        private static extern int ANDomainCreateN(HNString hName, HNString hVersion, out ANDomain_ value);
		
		[DllImport("NBiometrics")]
        private static extern int ANDomainDispose([In] ref ANDomain_ value);

		public static ANDomain ToStruct(ref ANDomain_ value)
		{
			return new ANDomain(new HNString(value.hName, false).ToString(), new HNString(value.hVersion, false).ToString());
		}

		/// <summary>
		/// The name comes before the version in both the field layout and the create call.
		/// </summary>
		public static void Create(ANDomain value, out ANDomain_ v)
		{
			using (var nameWrapper = new NStringWrapper(value.Name))
			using (var versionWrapper = new NStringWrapper(value.Version))
            {
                NResult.Check(ANDomainCreateN((HNString)nameWrapper, (HNString)versionWrapper, out v));
            }
		}

		public static void Dispose(ref ANDomain_ value)
		{
			NResult.Check(ANDomainDispose(ref value));
		}
	}

	/// <summary>
	/// Application profile with three string handles: organization, profile name and version.
	/// </summary>
	public struct ANApplicationProfile_
	{
		public IntPtr hOrganization;
		public IntPtr hProfileName;
		public IntPtr hVersion;

		[DllImport("NBiometrics")]
        private static extern int ANApplicationProfileCreateN(HNString hOrganization, HNString hProfileName, HNString hVersion, out ANApplicationProfile_ value);
		
		[DllImport("NBiometrics")]
        private static extern int ANApplicationProfileDispose([In] ref ANApplicationProfile_ value);

		public static ANApplicationProfile ToStruct(ref ANApplicationProfile_ value)
		{
			return new ANApplicationProfile(new HNString(value.hOrganization, false).ToString(), new HNString(value.hProfileName, false).ToString(), new HNString(value.hVersion, false).ToString());
		}

		/// <summary>
		/// Three wrappers are created in field order and disposed in reverse order after the call.
		/// </summary>
		public static void Create(ANApplicationProfile value, out ANApplicationProfile_ v)
		{
			using (var organizationWrapper = new NStringWrapper(value.Organization))
			using (var profileNameWrapper = new NStringWrapper(value.ProfileName))
			using (var versionWrapper = new NStringWrapper(value.Version))
            {
                NResult.Check(ANApplicationProfileCreateN((HNString)organizationWrapper, (HNString)profileNameWrapper, (HNString)versionWrapper, out v));
            }
		}

		public static void Dispose(ref ANApplicationProfile_ value)
		{
			NResult.Check(ANApplicationProfileDispose(ref value));
		}
	}

	/// <summary>
	/// The destination agency precedes the originating agency in the field layout, the extern and
	/// both conversions; both are strings, so a swap would not be caught by the compiler.
	/// </summary>
	public struct ANAgencyNames_
	{
		public IntPtr hDestinationAgency;
		public IntPtr hOriginatingAgency;

		[DllImport("NBiometrics")]
        private static extern int ANAgencyNamesCreateN(HNString hDestinationAgency, HNString hOriginatingAgency, out ANAgencyNames_ value);

		[DllImport("NBiometrics")]
        private static extern int ANAgencyNamesDispose([In] ref ANAgencyNames_ value);

		public static ANAgencyNames ToStruct(ref ANAgencyNames_ value)
		{
			return new ANAgencyNames(new HNString(value.hDestinationAgency, false).ToString(), new HNString(value.hOriginatingAgency, false).ToString());
		}

		public static void Create(ANAgencyNames value, out ANAgencyNames_ v)
		{
			using (var destinationAgencyWrapper = new NStringWrapper(value.DestinationAgency))
			using (var originatingAgencyWrapper = new NStringWrapper(value.OriginatingAgency))
            {
                NResult.Check(ANAgencyNamesCreateN((HNString)destinationAgencyWrapper, (HNString)originatingAgencyWrapper, out v));
            }
		}

		public static void Dispose(ref ANAgencyNames_ value)
		{
			NResult.Check(ANAgencyNamesDispose(ref value));
		}
	}

	/// <summary>
	/// Medical device description made of six string handles and nothing else.
	/// </summary>
	public struct ANMedicalDevice_
	{
		public IntPtr hDeviceType;
		public IntPtr hDeviceManufacturer;
		public IntPtr hDeviceMake;
		public IntPtr hDeviceModel;
		public IntPtr hDeviceSerialNumber;
		public IntPtr hComment;

		[DllImport("NBiometrics")]
        private static extern int ANMedicalDeviceCreateN(HNString hDeviceType, HNString hDeviceManufacturer, HNString hDeviceMake, HNString hDeviceModel, HNString hDeviceSerialNumber, HNString hComment, out ANMedicalDevice_ value);
		
		[DllImport("NBiometrics")]
        private static extern int ANMedicalDeviceDispose([In] ref ANMedicalDevice_ value);

		/// <summary>
		/// Wraps each of the six handles in turn, in field order.
		/// </summary>
		public static ANMedicalDevice ToStruct(ref ANMedicalDevice_ value)
		{
			return new ANMedicalDevice(new HNString(value.hDeviceType, false).ToString(), new HNString(value.hDeviceManufacturer, false).ToString(), new HNString(value.hDeviceMake, false).ToString(), new HNString(value.hDeviceModel, false).ToString(), new HNString(value.hDeviceSerialNumber, false).ToString(), new HNString(value.hComment, false).ToString());
		}

		/// <summary>
		/// Six wrappers stay alive only for the native create call.
		/// </summary>
		public static void Create(ANMedicalDevice value, out ANMedicalDevice_ v)
		{
			using (var deviceTypeWrapper = new NStringWrapper(value.DeviceType))
			using (var deviceManufacturerWrapper = new NStringWrapper(value.DeviceManufacturer))
			using (var deviceMakeWrapper = new NStringWrapper(value.DeviceMake))
			using (var deviceModelWrapper = new NStringWrapper(value.DeviceModel))
			using (var deviceSerialNumberWrapper = new NStringWrapper(value.DeviceSerialNumber))
			using (var commentWrapper = new NStringWrapper(value.Comment))
            {
                NResult.Check(ANMedicalDeviceCreateN((HNString)deviceTypeWrapper, (HNString)deviceManufacturerWrapper, (HNString)deviceMakeWrapper, (HNString)deviceModelWrapper, (HNString)deviceSerialNumberWrapper, (HNString)commentWrapper, out v));
            }
		}

		public static void Dispose(ref ANMedicalDevice_ value)
		{
			NResult.Check(ANMedicalDeviceDispose(ref value));
		}
	}

	/// <summary>
	/// Two string handles around a minutiae-method enum value.
	/// </summary>
	public struct ANOfrs_
	{
		public IntPtr hName;
		public ANFPMinutiaeMethod method;
		public IntPtr hEquipment;

		[DllImport("NBiometrics")]
        private static extern int ANOfrsCreateN(HNString hName, ANFPMinutiaeMethod method, HNString hEquipment, out ANOfrs_ value);

		[DllImport("NBiometrics")]
        private static extern int ANOfrsDispose([In] ref ANOfrs_ value);

		public static ANOfrs ToStruct(ref ANOfrs_ value)
		{
			return new ANOfrs(new HNString(value.hName, false).ToString(), value.method, new HNString(value.hEquipment, false).ToString());
		}

		/// <summary>
		/// The method is passed by value between the two wrapped strings, matching the extern
		/// order.
		/// </summary>
		public static void Create(ANOfrs value, out ANOfrs_ v)
		{
			using (var nameWrapper = new NStringWrapper(value.Name))
			using (var equipmentWrapper = new NStringWrapper(value.Equipment))
            {
                NResult.Check(ANOfrsCreateN((HNString)nameWrapper, value.Method, (HNString)equipmentWrapper, out v));
            }
		}

		public static void Dispose(ref ANOfrs_ value)
		{
			NResult.Check(ANOfrsDispose(ref value));
		}
	}

	/// <summary>
	/// Pattern class stored as an enum, plus an optional vendor text held as a string handle.
	/// </summary>
	public struct ANFPatternClass_
	{
		public BdifFPatternClass value;
		public IntPtr hVendorValue;

		[DllImport("NBiometrics")]
        private static extern int ANFPatternClassCreateN(BdifFPatternClass value, HNString hVendorValue, out ANFPatternClass_ theValue);

		[DllImport("NBiometrics")]
        private static extern int ANFPatternClassDispose([In] ref ANFPatternClass_ value);

		/// <summary>
		/// In value.value, the second value is this struct's enum field and the first is the
		/// parameter.
		/// </summary>
		public static ANFPatternClass ToStruct(ref ANFPatternClass_ value)
		{
			return new ANFPatternClass(value.value, new HNString(value.hVendorValue, false).ToString());
		}

		/// <summary>
		/// The enum is passed directly, and only the vendor text needs a wrapper.
		/// </summary>
		public static void Create(ANFPatternClass value, out ANFPatternClass_ v)
		{
			using (var vendorValueWrapper = new NStringWrapper(value.VendorValue))
            {
                NResult.Check(ANFPatternClassCreateN(value.Value, (HNString)vendorValueWrapper, out v));
            }
		}

		public static void Dispose(ref ANFPatternClass_ value)
		{
			NResult.Check(ANFPatternClassDispose(ref value));
		}
	}

	/// <summary>
	/// The date and time are kept as a long, and the text as a string handle.
	/// </summary>
	public struct ANUlwAnnotation_
	{
		public long dateTime;
		public IntPtr hText;

		[DllImport("NBiometrics")]
        private static extern int ANUlwAnnotationCreateN(long datetime, HNString hText, out ANUlwAnnotation_ value);

		[DllImport("NBiometrics")]
        private static extern int ANUlwAnnotationDispose([In] ref ANUlwAnnotation_ value);

		public static ANUlwAnnotation ToStruct(ref ANUlwAnnotation_ value)
		{
			// The long is read as DateTime ticks, which count 100-nanosecond intervals, and the
			// result is always labeled UTC. Create writes Ticks without any conversion, so a Local
			// time of 12:00 comes back as 12:00 with Kind Utc, and no offset is applied.
			return new ANUlwAnnotation(new DateTime(value.dateTime, DateTimeKind.Utc), new HNString(value.hText, false).ToString());
		}

		public static void Create(ANUlwAnnotation value, out ANUlwAnnotation_ v)
		{
			using (var textWrapper = new NStringWrapper(value.Text))
            {
                // Only the tick count is passed and the DateTime's Kind is dropped, so no
                // time-zone conversion takes place here.
                NResult.Check(ANUlwAnnotationCreateN(value.DateTime.Ticks, (HNString)textWrapper, out v));
            }
		}

		public static void Dispose(ref ANUlwAnnotation_ value)
		{
			NResult.Check(ANUlwAnnotationDispose(ref value));
		}
	}

	#endregion
}
