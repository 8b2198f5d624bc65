using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a recording duration object.</para></summary>
    [Serializable]
	public struct ANRecordingDuration
    {
        #region Private fields

        /// <summary>
        /// Unlike the other structs here, this one holds only 64-bit integers, so it is registered
        /// with plain Add and needs no disposable marshaling type.
        /// </summary>
        private long _recordingTime;
        private long _compressedBytes;
        private long _totalDigitalSamples;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Uses NTypeMap.Add rather than AddDisposable because no field owns memory that must be
        /// freed after marshaling.
        /// </summary>
        static ANRecordingDuration()
        {
            NTypeMap.Add(ANRecordingDurationTypeOf, typeof(ANRecordingDuration), Type.EmptyTypes);
        }
        /// <summary>
        /// Resolved through the native type-of function on each read.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANRecordingDurationTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANRecordingDuration"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="recordingTime">
        ///A <see cref="Int64"/> value that represents the recording duration.
        ///</param>
        ///<param name="compressedBytes">
        ///A <see cref="Int64"/> value that represents the duration of compressed bytes.
        ///</param>
        ///<param name="totalDigitalSamples">
        ///A <see cref="Int64"/> value that represents the recording duration of total digital samples.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains a 64-bit integer representing the duration of the counting period in microseconds. 
        ///			The second item is a 64-bit integer representing the duration of compressed bytes in microseconds,
        ///			and the third item is a 64-bit integer representing the encoded duration of digital samples in microseconds.</para>
        ///</remarks>
        public ANRecordingDuration(long recordingTime, long compressedBytes, long totalDigitalSamples)
		{
			// Values are taken as is; negative durations are not rejected by this constructor.
			_recordingTime = recordingTime;
			_compressedBytes = compressedBytes;
			_totalDigitalSamples = totalDigitalSamples;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANRecordingDurationTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="Int64"/> value that represents the recording duration.</para>
        ///</summary>
        public long RecordingTime { get { return _recordingTime; } set { _recordingTime = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Int64"/> value that represents the duration of compressed bytes.</para>
        ///</summary>
        public long CompressedBytes { get { return _compressedBytes; } set { _compressedBytes = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Int64"/> value that represents the recording duration of total digital samples.</para>
        ///</summary>
        public long TotalDigitalSamples { get { return _totalDigitalSamples; } set { _totalDigitalSamples = value; } }
        
        #endregion
    }
}
