using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a physical media object.</para></summary>
    [Serializable]
	public struct ANPhysicalMediaObject
    {
        #region Private fields

        /// <summary>
        /// Field order follows the native layout of the registered underscore type; the string
        /// fields and the speaker track array are what make this type disposable.
        /// </summary>
        private string _mediaTypeDescription;
        private double _recordingSpeed;
        private string _recordingSpeedUnits;
        private string _equalizationDescription;
        private short _trackCount;
        /// <summary>
        /// The array is stored by reference, so a caller changing its elements after assignment
        /// changes what this struct holds.
        /// </summary>
        private ushort[] _speakerTrackList;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers the struct with its disposable underscore type so strings and the track array
        /// can be marshaled and then freed.
        /// </summary>
        static ANPhysicalMediaObject()
        {
            NTypeMap.AddDisposable(ANPhysicalMediaObjectTypeOf, typeof(ANPhysicalMediaObject), typeof(ANPhysicalMediaObject_), Type.EmptyTypes);
        }
        /// <summary>
        /// Obtained from the native library through the imported type-of function each time.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANPhysicalMediaObjectTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANPhysicalMediaObject"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="mediaTypeDescription">
        ///A <see cref="String"/> value that represents the physical media type description value.
        ///</param>
        ///<param name="recordingSpeed">
        ///A <see cref="Double"/> value that represents the physical media recording speed value.
        ///</param>
        ///<param name="recordingSpeedUnits">
        ///A <see cref="String"/> value that represents the physical media recording speed unit's value.
        ///</param>
        ///<param name="equalizationDescription">
        ///A <see cref="String"/> value that represents the physical media equalization description value.
        ///</param>
        ///<param name="trackCount">
        ///A <see cref="Int16"/> value that represents the physical media track count value.
        ///</param>
        ///<param name="speakerTrackList">
        ///A <see cref="UInt16"/> array that represents the list describing how voice data is recorded on physical media value.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the physical media comment value.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information that describes the physical audio medium containing recorded speech for the associated voice object.</para>
        ///</remarks>
        public ANPhysicalMediaObject(string mediaTypeDescription, double recordingSpeed, string recordingSpeedUnits, string equalizationDescription, short trackCount, ushort[] speakerTrackList, string comment)
		{
			// Arguments are stored unchecked; nothing here ties trackCount to the length of
			// speakerTrackList, so the two can disagree.
			_mediaTypeDescription = mediaTypeDescription;
			_recordingSpeed = recordingSpeed;
			_recordingSpeedUnits = recordingSpeedUnits;
			_equalizationDescription = equalizationDescription;
			_trackCount = trackCount;
			// Keeps the caller's array reference without copying; null is accepted.
			_speakerTrackList = speakerTrackList;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANPhysicalMediaObjectTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the physical media type description value.</para>
        ///</summary>
        public string MediaTypeDescription { get { return _mediaTypeDescription; } set { _mediaTypeDescription = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Double"/> value that represents the physical media recording speed value.</para>
        ///</summary>
        public double RecordingSpeed { get { return _recordingSpeed; } set { _recordingSpeed = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the physical media recording speed unit's value.</para>
        ///</summary>
        public string RecordingSpeedUnits { get { return _recordingSpeedUnits; } set { _recordingSpeedUnits = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the physical media equalization description value.</para>
        ///</summary>
        public string EqualizationDescription { get { return _equalizationDescription; } set { _equalizationDescription = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Int16"/> value that represents the physical media track count value.</para>
        ///</summary>
        public short TrackCount { get { return _trackCount; } set { _trackCount = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt16"/> array that represents the list describing how voice data is recorded on physical media value.</para>
        ///</summary>
        public ushort[] SpeakerTrackList { get { return _speakerTrackList; } set { _speakerTrackList = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the physical media comment value.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
