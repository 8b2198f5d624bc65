using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a container object.</para></summary>
    [Serializable]
	public struct ANContainer
    {
        #region Private fields

        /// <summary>
        /// Field order and types follow the native layout of the registered underscore type.
        /// </summary>
        private ANContainerCode _containerCode;
        private string _externalContainerReference;
        private string _comment;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Registers with a disposable underscore type because the two string fields need native
        /// allocation and release.
        /// </summary>
        static ANContainer()
        {
            NTypeMap.AddDisposable(ANContainerTypeOf, typeof(ANContainer), typeof(ANContainer_), Type.EmptyTypes);
        }
        /// <summary>
        /// Read through the native type-of function on every access.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANContainerTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANContainer"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="containerCode">
        ///A <see cref="ANContainerCode"/> value that represents the container code.
        ///</param>
        ///<param name="externalContainerReference">
        ///A <see cref="String"/> value that represents the external container reference.
        ///</param>
        ///<param name="comment">
        ///A <see cref="String"/> value that represents the container comment.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains information that describes how media is contained (e.g., in a file, stream, or other reference).</para>
        ///</remarks>
        public ANContainer(ANContainerCode containerCode, string externalContainerReference, string comment)
		{
			// No check is made that the container code agrees with whether an external reference
			// is given.
			_containerCode = containerCode;
			_externalContainerReference = externalContainerReference;
			_comment = comment;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANContainerTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets a <see cref="ANContainerCode"/> value that represents the container code.</para>
        ///</summary>
        public ANContainerCode ContainerCode { get { return _containerCode; } set { _containerCode = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the container external container reference.</para>
        ///</summary>
        public string ExternalContainerReference { get { return _externalContainerReference; } set { _externalContainerReference = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the container comment.</para>
        ///</summary>
        public string Comment { get { return _comment; } set { _comment = value; } }
        
        #endregion
    }
}
