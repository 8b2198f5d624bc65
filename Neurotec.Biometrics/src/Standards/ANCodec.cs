using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a codec object.</para></summary>
    [Serializable]
	public struct ANCodec
    {
        #region Private fields

        /// <summary>
        /// Field order and types follow the native layout of the underscore type registered below;
        /// the constructor and property name this field codecType and CodecType rather than
        /// codecCode.
        /// </summary>
        private ANCodecCode _codecCode;
        private int _samplingRate;
        private short _bitDepth;
        private ANEndianCode _endianCode;
        private string _numericFormat;
        private short _channelCount;
        private string _externalCodecReference;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers with the disposable underscore type, needed for the numeric format, external
        /// reference and comment strings.
        /// </summary>
        static ANCodec()
        {
            NTypeMap.AddDisposable(ANCodecTypeOf, typeof(ANCodec), typeof(ANCodec_), Type.EmptyTypes);
        }
        /// <summary>
        /// Asks the native library for the type descriptor each time it is read.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANCodecTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANCodec"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="codecType">
        ///A <see cref="ANCodecCode"/> value that represents the audio recording codec type.
        ///</param>
        ///<param name="samplingRate">
        ///A <see cref="Int32"/> value that represents the audio recording codec sampling rate.
        ///</param>
        ///<param name="bitDepth">
        ///A <see cref="Int16"/> value that represents the audio recording codec bit depth.
        ///</param>
        ///<param name="endianCode">
        ///A <see cref="ANEndianCode"/> value that represents the audio recording endian code.
        ///</param>
        ///<param name="numericFormat">
        ///A <see cref="String"/> value that represents the audio recording codec numeric format.
        ///</param>
        ///<param name="channelCount">
        ///A <see cref="Int16"/> value that represents the audio recording codec channel count.
        ///</param>
        ///<param name="externalCodecReference">
        ///A <see cref="String"/> value that represents the audio recording external codec reference.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the audio recording codec comment.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information that describes the algorithm by which media encoding occurs.</para>
        ///</remarks>
        public ANCodec(ANCodecCode codecType, int samplingRate, short bitDepth, ANEndianCode endianCode, string numericFormat, short channelCount, string externalCodecReference, string comment)
		{
			// The codecType parameter fills the _codecCode field, which the CodecType property
			// exposes.
			_codecCode = codecType;
			// Sampling rate, bit depth and channel count are stored without range checks, so zero
			// or negative values pass through unchanged.
			_samplingRate = samplingRate;
			_bitDepth = bitDepth;
			_endianCode = endianCode;
			_numericFormat = numericFormat;
			_channelCount = channelCount;
			_externalCodecReference = externalCodecReference;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANCodecTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="ANCodecCode"/> value that represents the audio recording codec type.</para>
        ///</summary>
        public ANCodecCode CodecType { get { return _codecCode; } set { _codecCode = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Int32"/> value that represents the audio recording codec sampling rate.</para>
        ///</summary>
        public int SamplingRate { get { return _samplingRate; } set { _samplingRate = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Int16"/> value that represents the audio recording codec bit depth.</para>
        ///</summary>
        public short BitDepth { get { return _bitDepth; } set { _bitDepth = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="ANEndianCode"/> value that represents the audio recording endian code.</para>
        ///</summary>
        public ANEndianCode EndianCode { get { return _endianCode; } set { _endianCode = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording codec numeric format.</para>
        ///</summary>
        public string NumericFormat { get { return _numericFormat; } set { _numericFormat = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="Int16"/> value that represents the audio recording codec channel count.</para>
        ///</summary>
        public short ChannelCount { get { return _channelCount; } set { _channelCount = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording external codec reference.</para>
        ///</summary>
        public string ExternalCodecReference { get { return _externalCodecReference; } set { _externalCodecReference = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording codec comment.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
