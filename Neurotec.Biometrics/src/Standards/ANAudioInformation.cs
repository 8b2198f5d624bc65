using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a audio information object.</para></summary>
    [Serializable]
	public struct ANAudioInformation
    {
        #region Private fields

        /// <summary>
        /// Field order follows the native layout of the registered underscore type.
        /// </summary>
        private ANProcessingIndicator _indicator;
        private string _authorityOrganization;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers the struct with its disposable underscore type so the authority and comment
        /// strings can be marshaled.
        /// </summary>
        static ANAudioInformation()
        {
            NTypeMap.AddDisposable(ANAudioInformationTypeOf, typeof(ANAudioInformation), typeof(ANAudioInformation_), Type.EmptyTypes);
        }
        /// <summary>
        /// Fetched through the native type-of function on every read.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANAudioInformationTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANAudioInformation"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="indicator">
        ///A <see cref="ANProcessingIndicator"/> value that represents the audio recording basic information indicator.
        ///</param>
        ///<param name="authorityOrganization">
        ///A <see cref="String"/> value that represents the audio recording basic information organization authority.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the audio recording basic information comment.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information describing how the media has been processed (non-destructively) to enhance the quality of the original speech recording or to annotate regions of the media (e.g., sections where multiple speakers are present).</para>
        ///</remarks>
        public ANAudioInformation(ANProcessingIndicator indicator, string authorityOrganization, string comment)
		{
			// Values are stored unchanged; an undefined indicator value is not rejected.
			_indicator = indicator;
			_authorityOrganization = authorityOrganization;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANAudioInformationTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="ANProcessingIndicator"/> value that represents the audio recording basic information indicator.</para>
        ///</summary>
        public ANProcessingIndicator Indicator { get { return _indicator; } set { _indicator = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording basic information organization authority.</para>
        ///</summary>
        public string AuthorityOrganization { get { return _authorityOrganization; } set { _authorityOrganization = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the audio recording basic information comment.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
