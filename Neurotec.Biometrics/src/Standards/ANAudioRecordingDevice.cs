using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a audio recording device object.</para></summary>
    [Serializable]
	public struct ANAudioRecordingDevice
    {
        #region Private fields

        /// <summary>
        /// All four fields are strings, which is why this struct is registered as disposable with
        /// an underscore marshaling type; their order follows that type.
        /// </summary>
        private string _descriptiveText;
        private string _make;
        private string _model;
        private string _serialNumber;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers the managed struct with its native type and the underscore type used to
        /// marshal and free its strings.
        /// </summary>
        static ANAudioRecordingDevice()
        {
            NTypeMap.AddDisposable(ANAudioRecordingDeviceTypeOf, typeof(ANAudioRecordingDevice), typeof(ANAudioRecordingDevice_), Type.EmptyTypes);
        }
        /// <summary>
        /// Fetched from the native library on every access through the imported type-of function.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANAudioRecordingDeviceTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANAudioRecordingDevice"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="descriptiveText">
        ///A <see cref="String"/> value that represents the audio recording device descriptive text value.
        ///</param>
        ///<param name="make">
        ///A <see cref="String"/> value that represents the audio recording device make value.
        ///</param>
        ///<param name="model">
        ///A <see cref="String"/> value that represents the audio recording device model value.
        ///</param>
        ///<param name="serialNumber">
        ///A <see cref="String"/> value that represents the audio recording device serial number value.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information related to the device used to record the audio data.</para>
        ///</remarks>
        public ANAudioRecordingDevice(string descriptiveText, string make, string model, string serialNumber)
		{
			// Arguments are stored as passed; empty or null values are neither rejected nor
			// replaced.
			_descriptiveText = descriptiveText;
			_make = make;
			_model = model;
			_serialNumber = serialNumber;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANAudioRecordingDeviceTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording device descriptive text value.</para>
        ///</summary>
        public string DescriptiveText { get { return _descriptiveText; } set { _descriptiveText = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording device make value.</para>
        ///</summary>
        public string Make { get { return _make; } set { _make = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording device model value.</para>
        ///</summary>
        public string Model { get { return _model; } set { _model = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording device serial number value.</para>
        ///</summary>
        public string SerialNumber { get { return _serialNumber; } set { _serialNumber = value; } }
        
        #endregion
    }
}
