namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec;
	using Neurotec.Interop;

	/// <summary>
	/// Scales are signed bytes so the native sbyte layout is kept. None of the setters enforce the
	/// documented ranges.
	/// </summary>
	[Serializable]
	public struct ANSegmentSpeakerCharacteristics
	{
		private uint[] _segmentIdentifierList;
		/// <summary>
		/// Speaker IDs and Type-2 references are separate arrays. The code does not check that
		/// their lengths match.
		/// </summary>
		private ushort[] _speakerList;
		private int[] _type2RecordReferenceList;
		private sbyte _impairmentLevel;
		private string _spokenLanguage;
		private sbyte _languageProficiency;
		private ANSpeechStyleDescription _speechStyle;
		private sbyte _intelligibilityScale;
		private sbyte _familiarityDegree;
		private string _healthComment;
		private ANEmotionalState _emotionalState;
		private sbyte _vocalEffortScale;
		private ANVocalStyle _vocalStyle;
		private ANRecordingAwareness _recordingAwareness;
		private string _scriptText;
		private string _comment;

		[DllImport("NBiometrics", EntryPoint = "ANSegmentSpeakerCharacteristicsTypeOf")]
		private static extern int ANSegmentSpeakerCharacteristicsTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the mapping to ANSegmentSpeakerCharacteristics_ once, before the first use of
		/// the struct.
		/// </summary>
		static ANSegmentSpeakerCharacteristics()
		{
			NTypeMap.AddDisposable(new NObject.GetObjectPlain(ANSegmentSpeakerCharacteristicsTypeOf),
				typeof(ANSegmentSpeakerCharacteristics),
				typeof(Standards.Interop.ANSegmentSpeakerCharacteristics_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentSpeakerCharacteristicsTypeOf, true); } }

		/// <summary>
		/// Stores all values without range checks. A scale outside its documented codes is kept and
		/// passed to the native side.
		/// </summary>
		public ANSegmentSpeakerCharacteristics(uint[] segmentIdentifierList, ushort[] speakerList, int[] type2RecordReferenceList, sbyte impairmentLevel, string spokenLanguage, sbyte languageProficiency, ANSpeechStyleDescription speechStyle, sbyte intelligibilityScale, sbyte familiarityDegree, string healthComment, ANEmotionalState emotionalState, sbyte vocalEffortScale, ANVocalStyle vocalStyle, ANRecordingAwareness recordingAwareness, string scriptText, string comment)
		{
			this._segmentIdentifierList = segmentIdentifierList;
			this._speakerList = speakerList;
			this._type2RecordReferenceList = type2RecordReferenceList;
			this._impairmentLevel = impairmentLevel;
			this._spokenLanguage = spokenLanguage;
			this._languageProficiency = languageProficiency;
			this._speechStyle = speechStyle;
			this._intelligibilityScale = intelligibilityScale;
			this._familiarityDegree = familiarityDegree;
			this._healthComment = healthComment;
			this._emotionalState = emotionalState;
			this._vocalEffortScale = vocalEffortScale;
			this._vocalStyle = vocalStyle;
			this._recordingAwareness = recordingAwareness;
			this._scriptText = scriptText;
			this._comment = comment;
		}
		/// <summary>
		/// Gets segment identifier list.
		/// </summary>
		public uint[] SegmentIdentifierList
		{
			get
			{
				return this._segmentIdentifierList;
			}
			set
			{
			    this._segmentIdentifierList = value;
			}
		}

		/// <summary>
		/// Gets speaker ID list.
		/// </summary>
		public ushort[] SpeakerList
		{
			get
			{
				return this._speakerList;
			}
			set
			{
			    this._speakerList = value;
			}
		}

		/// <summary>
		/// Gets Type-2 record reference list.
		/// </summary>
		public int[] Type2RecordReferenceList
		{
			get
			{
				return this._type2RecordReferenceList;
			}
			set
			{
			    this._type2RecordReferenceList = value;
			}
		}

		/// <summary>
		/// Gets or sets speaker impairment level assessment value (0 = Unknown, 1 = best...4 = worst condition).
		/// </summary>
		public sbyte ImpairmentLevel
		{
			get
			{
				return this._impairmentLevel;
			}
			// 0 means unknown, and the scale then runs from 1 (best) to 4 (worst). Other values,
			// including negatives, are not rejected.
			set
			{
			    this._impairmentLevel = value;
			}
		}

		/// <summary>
		/// Gets the spoken language identifier based on International Organization for Standardization ISO 639-2T three-character alphabetic language codes.
		/// </summary>
		public string SpokenLanguage
		{
			get
			{
				return this._spokenLanguage;
			}
			// Expected to be a three-letter ISO 639-2T code, but any string is accepted.
			set
			{
			    this._spokenLanguage = value;
			}
		}

		/// <summary>
		/// Gets or sets describes the speaker's adequacy in the spoken language (0 = Unknown, 1 = Native, 2 = Proficient, 3 = Limited, 4 = Understand Only, 5 = None).
		/// </summary>
		public sbyte LanguageProficiency
		{
			get
			{
				return this._languageProficiency;
			}
			set
			{
			    this._languageProficiency = value;
			}
		}

		/// <summary>
		/// Gets or sets the speech style.
		/// </summary>
		public ANSpeechStyleDescription SpeechStyle
		{
			get
			{
				return this._speechStyle;
			}
			set
			{
			    this._speechStyle = value;
			}
		}

		/// <summary>
		/// Gets or sets intelligibility scale (0 = Unknown, 1 = High, 2 = Medium, 3 = Low).
		/// </summary>
		public sbyte IntelligibilityScale
		{
			get
			{
				return this._intelligibilityScale;
			}
			set
			{
			    this._intelligibilityScale = value;
			}
		}

		/// <summary>
		/// Gets or sets degree speakerâ€™s recognition as the subject in the normal national language with which the system engaged the speaker (0 = Unknown, 1 = Not Familiar, 2 = Some Familiarity, 3 = Complete Familiarity).
		/// </summary>
		public sbyte FamiliarityDegree
		{
			get
			{
				return this._familiarityDegree;
			}
			set
			{
			    this._familiarityDegree = value;
			}
		}

		/// <summary>
		/// Gets comments about the speaker's physical condition.
		/// </summary>
		public string HealthComment
		{
			get
			{
				return this._healthComment;
			}
			set
			{
			    this._healthComment = value;
			}
		}

		/// <summary>
		/// Gets the emotional state comment.
		/// </summary>
		public ANEmotionalState EmotionalState
		{
			get
			{
				return this._emotionalState;
			}
			set
			{
			    this._emotionalState = value;
			}
		}

		/// <summary>
		/// Gets or sets vocal effort level (scale from 0 to 9, where 9 = very high vocal effort).
		/// </summary>
		public sbyte VocalEffortScale
		{
			get
			{
				return this._vocalEffortScale;
			}
			// Documented as 0 to 9, yet any sbyte value, including negatives, is stored.
			set
			{
			    this._vocalEffortScale = value;
			}
		}

		/// <summary>
		/// Gets the vocal style.
		/// </summary>
		public ANVocalStyle VocalStyle
		{
			get
			{
				return this._vocalStyle;
			}
			set
			{
			    this._vocalStyle = value;
			}
		}

		/// <summary>
		/// Gets the recording awareness.
		/// </summary>
		public ANRecordingAwareness RecordingAwareness
		{
			get
			{
				return this._recordingAwareness;
			}
			set
			{
			    this._recordingAwareness = value;
			}
		}

		/// <summary>
		/// Gets an optional record with written description of what the operator asked the speaker to say or provides a reference to the transcript.
		/// </summary>
		public string ScriptText
		{
			get
			{
				return this._scriptText;
			}
			set
			{
			    this._scriptText = value;
			}
		}

		/// <summary>
		/// Gets or sets the comment.
		/// </summary>
		public string Comment
		{
			get
			{
				return this._comment;
			}
			set
			{
			    this._comment = value;
			}
		}
	}
}
