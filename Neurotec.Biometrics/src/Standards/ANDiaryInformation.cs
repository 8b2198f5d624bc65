using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a audio segment diary information object.</para></summary>
    [Serializable]
	public struct ANDiaryInformation
    {
        #region Private fields

        /// <summary>
        /// Field order follows the native layout of the registered underscore type; the track
        /// channel array and comment make the type disposable.
        /// </summary>
        private uint _segmentIdentifier;
        private ushort[] _trackChannelList;
        /// <summary>
        /// Both relative times are unsigned microsecond offsets from the start of the recording, so
        /// they cannot be negative.
        /// </summary>
        private ulong _relativeStartTime;
        private ulong _relativeEndTime;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers with the disposable underscore type so the array and string are marshaled and
        /// then released.
        /// </summary>
        static ANDiaryInformation()
        {
            NTypeMap.AddDisposable(ANDiaryInformationTypeOf, typeof(ANDiaryInformation), typeof(ANDiaryInformation_), Type.EmptyTypes);
        }
        /// <summary>
        /// Resolved through the native type-of function on every access.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANDiaryInformationTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANDiaryInformation"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="segmentIdentifier">
        ///A <see cref="UInt32"/> value that represents the audio segment diary information identifier.
        ///</param>
        ///<param name="trackChannelList">
        ///A <see cref="UInt16"/> array that represents the audio segment diary information acquisition track list.
        ///</param>
        ///<param name="relativeStartTime">
        ///A <see cref="UInt64"/> value that represents the relative time in microseconds of the start position where this audio occurs.
        ///</param>
        ///<param name="relativeEndTime">
        ///A <see cref="UInt64"/> value that represents the audio segment diary information segment end-time.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the audio segment diary information comment.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information related to the temporal start position within the recording and optionally the ending position if different from the start. 
        ///			Any tagging or other references to time will be relative to the beginning of the recording.</para>
        ///</remarks>
        public ANDiaryInformation(uint segmentIdentifier, ushort[] trackChannelList, ulong relativeStartTime, ulong relativeEndTime, string comment)
		{
			// Nothing checks that relativeEndTime is not before relativeStartTime.
			_segmentIdentifier = segmentIdentifier;
			// The caller's array is kept by reference, not copied, and null is accepted.
			_trackChannelList = trackChannelList;
			_relativeStartTime = relativeStartTime;
			_relativeEndTime = relativeEndTime;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANDiaryInformationTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="UInt32"/> value that represents the audio segment diary information identifier.</para>
        ///</summary>
        public uint SegmentIdentifier { get { return _segmentIdentifier; } set { _segmentIdentifier = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt16"/> array that represents the audio segment diary information acquisition track list.</para>
        ///</summary>
        public ushort[] TrackChannelList { get { return _trackChannelList; } set { _trackChannelList = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt64"/> value that represents the relative time in microseconds of the start position where this audio occurs.</para>
        ///</summary>
        public ulong RelativeStartTime { get { return _relativeStartTime; } set { _relativeStartTime = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="UInt64"/> value that represents the audio segment diary information segment end-time.</para>
        ///</summary>
        public ulong RelativeEndTime { get { return _relativeEndTime; } set { _relativeEndTime = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio segment diary information comment.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
