using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
    ///<summary><para>Represents a voice source organization object.</para></summary>
    [Serializable]
	public struct ANSourceOrganization
    {
        #region Private fields

        /// <summary>
        /// Field order and types are kept together with the native layout named by the matching
        /// underscore type in the static constructor; reordering, adding or retyping a field can
        /// break the mapping to the native value.
        /// </summary>
        private ANSourceOrganizationType _organizationType;
        private string _organizationName;
        private string _pointOfContact;
        private string _organizationCountryCode;
        
        #endregion
        
        #region Public constructors

        /// <summary>
        /// Runs once, before first use of the struct, and registers it with NTypeMap under the
        /// native type-of function together with the underscore type used for disposable
        /// marshaling, so strings can cross the native boundary.
        /// </summary>
        static ANSourceOrganization()
        {
            NTypeMap.AddDisposable(ANSourceOrganizationTypeOf, typeof(ANSourceOrganization), typeof(ANSourceOrganization_), Type.EmptyTypes);
        }
        /// <summary>
        /// Looks up the native type descriptor through the imported type-of function each time it
        /// is read; nothing here caches it.
        /// </summary>
        public static NType NativeType { get { return NObject.GetObject<NType>(ANSourceOrganizationTypeOf, true); } }

        ///<summary>
        ///<para>Initializes a new instance of the <see cref="ANSourceOrganization"/> struct with values specified by the parameters.</para>
        ///</summary>
        ///
        ///<param name="organizationType">
        ///A <see cref="ANSourceOrganizationType"/> value that represents the source organization's type.
        ///</param>
        ///<param name="organizationName">
        ///A <see cref="String"/> value that represents the create source organization's name.
        ///</param>
        ///<param name="pointOfContact">
        ///A <see cref="String"/> value that represents the source organization's point of contact.
        ///</param>
        ///<param name="organizationCountryCode">
        ///A <see cref="String"/> value that represents the source organization's country code.
        ///</param>
        ///
        ///<remarks>
        ///<para>Structure contains a number that represents the singular source of a set of voice data, its type, name, the name of a person associated with the creating organization, and the ISO-defined country code for the creating organization.</para>
        ///</remarks>
        public ANSourceOrganization(ANSourceOrganizationType organizationType, string organizationName, string pointOfContact, string organizationCountryCode)
		{
			// The constructor stores every argument as given, with no validation; null strings are
			// kept as null.
			_organizationType = organizationType;
			_organizationName = organizationName;
			_pointOfContact = pointOfContact;
			_organizationCountryCode = organizationCountryCode;
		}
        
        #endregion
        
        #region Native methods

        [DllImport("NBiometrics", CallingConvention = CallingConvention.Winapi)]
        private static extern int ANSourceOrganizationTypeOf(out HNObject hValue);

        #endregion
        
        #region Public properties
        
        ///<summary>
        ///<para>Gets or sets a <see cref="ANSourceOrganizationType"/> value that represents the source organization's type.</para>
        ///</summary>
        public ANSourceOrganizationType OrganizationType { get { return _organizationType; } set { _organizationType = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the create source organization's name.</para>
        ///</summary>
        public string OrganizationName { get { return _organizationName; } set { _organizationName = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the source organization's point of contact.</para>
        ///</summary>
        public string PointOfContact { get { return _pointOfContact; } set { _pointOfContact = value; } }
        
        ///<summary>
        ///<para>Gets a <see cref="String"/> value that represents the source organization's country code.</para>
        ///</summary>
        public string OrganizationCountryCode { get { return _organizationCountryCode; } set { _organizationCountryCode = value; } }
        
        #endregion
    }
}
