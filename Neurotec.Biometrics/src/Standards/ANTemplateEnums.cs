/*
 * Declares two obsolete, serializable enumerations: one for how strictly ANTemplate data is
 * validated, one for how it is encoded.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	#region public enum ANValidationLevel

	[Obsolete("ANTemplate/ANRecord is created with anvlStandard validation level by default")]
	[Serializable]
	public enum ANValidationLevel
	{
		/// <summary>
		/// No explicit values are given, so Minimal is 0 and Standard is 1.
		/// </summary>
		Minimal,
		Standard,
	}

	#endregion

	#region public enum ANEncodingType

	/// <summary>
	/// Encoding type enumeration
	/// </summary>
	[Obsolete("Use BdifEncodingType")]
	[Serializable]
	public enum ANEncodingType
	{
		/// <summary>
		/// Traditional is 0 and NiemXml is 1, following declaration order.
		/// </summary>
		Traditional,

		NiemXml,
	}

	#endregion
}
