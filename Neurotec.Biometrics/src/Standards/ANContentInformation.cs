using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a content information object.</para></summary>
    [Serializable]
	public struct ANContentInformation
    {
        #region Private fields

        private ANDiarizationIndicator _diarizationIndicator;
        private string _authorityOrganization;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        static ANContentInformation()
        {
            NTypeMap.AddDisposable(ANContentInformationTypeOf, typeof(ANContentInformation), typeof(ANContentInformation_), Type.EmptyTypes);
        }
        public static NType NativeType { get { return NObject.GetObject<NType>(ANContentInformationTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANContentInformation"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="diarizationIndicator">
        ///A <see cref="ANDiarizationIndicator"/> value that represents the diarization indicator.
        ///</param>
        ///<param name="authorityOrganization">
        ///A <see cref="String"/> value that represents the content information organization authority.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the content information comment.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information related to the contents of the recorded media that represents the speech portion of the associated voice object.</para>
        ///</remarks>
        public ANContentInformation(ANDiarizationIndicator diarizationIndicator, string authorityOrganization, string comment)
		{
			_diarizationIndicator = diarizationIndicator;
			_authorityOrganization = authorityOrganization;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANContentInformationTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="ANDiarizationIndicator"/> value that represents the diarization indicator.</para>
        ///</summary>
        public ANDiarizationIndicator DiarizationIndicator { get { return _diarizationIndicator; } set { _diarizationIndicator = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the content information organization authority.</para>
        ///</summary>
        public string AuthorityOrganization { get { return _authorityOrganization; } set { _authorityOrganization = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the content information comment.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
