using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a voice recording object.</para></summary>
    [Serializable]
	public struct ANVoiceRecordingContent
    {
        #region Private fields

        /// <summary>
        /// Field order and types match the native layout named by the underscore type registered
        /// below, so changes here must be mirrored there.
        /// </summary>
        private ANAssignedVoiceIndicator _assignedVoiceIndicator;
        private ANSpeakerPluralityCode _speakerPlurality;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers the struct with its disposable underscore counterpart, which carries the
        /// comment string across the native boundary.
        /// </summary>
        static ANVoiceRecordingContent()
        {
            NTypeMap.AddDisposable(ANVoiceRecordingContentTypeOf, typeof(ANVoiceRecordingContent), typeof(ANVoiceRecordingContent_), Type.EmptyTypes);
        }
        /// <summary>
        /// Each read asks the native library for the type descriptor through the imported type-of
        /// function.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANVoiceRecordingContentTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANVoiceRecordingContent"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="assignedVoiceIndicator">
        ///A <see cref="ANAssignedVoiceIndicator"/> value that represents the voice assigned indicator value.
        ///</param>
        ///<param name="speakerPlurality">
        ///A <see cref="ANSpeakerPluralityCode"/> value that represents the voice recording speaker plurality value.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the voice recording comment value.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure specifies whether an entire voice recording contains only assigned or only unassigned speakers. The structure also records whether an assigned voice recording consists of single-speaker data or multiple-speaker data.</para>
        ///</remarks>
        public ANVoiceRecordingContent(ANAssignedVoiceIndicator assignedVoiceIndicator, ANSpeakerPluralityCode speakerPlurality, string comment)
		{
			// Enum values are copied without a range check, so an undefined code is stored and
			// passed on unchanged.
			_assignedVoiceIndicator = assignedVoiceIndicator;
			_speakerPlurality = speakerPlurality;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANVoiceRecordingContentTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets or sets a <see cref="ANAssignedVoiceIndicator"/> value that represents the voice assigned indicator value.</para>
        ///</summary>
        public ANAssignedVoiceIndicator AssignedVoiceIndicator { get { return _assignedVoiceIndicator; } set { _assignedVoiceIndicator = value; } }
        
        ///<summary>
        ///<para>Gets or sets a <see cref="ANSpeakerPluralityCode"/> value that represents the voice recording speaker plurality value.</para>
        ///</summary>
        public ANSpeakerPluralityCode SpeakerPlurality { get { return _speakerPlurality; } set { _speakerPlurality = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the voice recording comment value.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
