namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec;
	using Neurotec.Interop;

	/// <summary>
	/// All text fields are optional strings kept as given. Null and empty strings are both passed
	/// through unchanged.
	/// </summary>
	[Serializable]
	public struct ANSegmentContentDescription
	{
		private uint[] _segmentIdentifierList;
		private string _transcriptText;
		private string _transcriptLanguage;
		private string _phoneticTranscriptText;
		private string _phoneticTranscriptConvention;
		private string _translationText;
		private string _translationLanguage;
		private string _contentComment;
		private string _transcriptAuthorityComment;

		[DllImport("NBiometrics", EntryPoint = "ANSegmentContentDescriptionTypeOf")]
		private static extern int ANSegmentContentDescriptionTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the mapping to ANSegmentContentDescription_ so the native library can convert
		/// the record. Runs once per application domain.
		/// </summary>
		static ANSegmentContentDescription()
		{
			NTypeMap.AddDisposable(new NObject.GetObjectPlain(ANSegmentContentDescriptionTypeOf),
				typeof(ANSegmentContentDescription),
				typeof(Standards.Interop.ANSegmentContentDescription_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentContentDescriptionTypeOf, true); } }

		/// <summary>
		/// Stores every argument as given. Neither language codes nor the phonetic convention are
		/// validated.
		/// </summary>
		public ANSegmentContentDescription(uint[] segmentIdentifierList, string transcriptText, string transcriptLanguage, string phoneticTranscriptText, string phoneticTranscriptConvention, string translationText, string translationLanguage, string contentComment, string transcriptAuthorityComment)
		{
			this._segmentIdentifierList = segmentIdentifierList;
			this._transcriptText = transcriptText;
			this._transcriptLanguage = transcriptLanguage;
			this._phoneticTranscriptText = phoneticTranscriptText;
			this._phoneticTranscriptConvention = phoneticTranscriptConvention;
			this._translationText = translationText;
			this._translationLanguage = translationLanguage;
			this._contentComment = contentComment;
			this._transcriptAuthorityComment = transcriptAuthorityComment;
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
		/// Gets or sets the text of this unit of speech (or alphanumeric characters entered at a prompt).
		/// </summary>
		public string TranscriptText
		{
			get
			{
				return this._transcriptText;
			}
			set
			{
			    this._transcriptText = value;
			}
		}

		/// <summary>
		/// Gets or sets the language of the transcript text.
		/// </summary>
		public string TranscriptLanguage
		{
			get
			{
				return this._transcriptLanguage;
			}
			// No format check is made on the language string.
			set
			{
			    this._transcriptLanguage = value;
			}
		}

		/// <summary>
		/// Gets or sets the phonetic transcript of the text.
		/// </summary>
		public string PhoneticTranscriptText
		{
			get
			{
				return this._phoneticTranscriptText;
			}
			set
			{
			    this._phoneticTranscriptText = value;
			}
		}

		/// <summary>
		/// Gets or sets the phonetic alphabet used (e.g., SAMPA â€“ Speech Assessment Methods Phonetic Alphabet).
		/// </summary>
		public string PhoneticTranscriptConvention
		{
			get
			{
				return this._phoneticTranscriptConvention;
			}
			// Names the alphabet that PhoneticTranscriptText is written in. Keep the two
			// consistent when changing either one.
			set
			{
			    this._phoneticTranscriptConvention = value;
			}
		}

		/// <summary>
		/// Gets or sets the translation of the text.
		/// </summary>
		public string TranslationText
		{
			get
			{
				return this._translationText;
			}
			set
			{
			    this._translationText = value;
			}
		}

		/// <summary>
		/// Gets or sets the language of the translation.
		/// </summary>
		public string TranslationLanguage
		{
			get
			{
				return this._translationLanguage;
			}
			set
			{
			    this._translationLanguage = value;
			}
		}

		/// <summary>
		/// Gets or sets the content comment.
		/// </summary>
		public string ContentComment
		{
			get
			{
				return this._contentComment;
			}
			set
			{
			    this._contentComment = value;
			}
		}

		/// <summary>
		/// Gets or sets the transcript authority comment.
		/// </summary>
		public string TranscriptAuthorityComment
		{
			get
			{
				return this._transcriptAuthorityComment;
			}
			set
			{
			    this._transcriptAuthorityComment = value;
			}
		}
	}
}
