/*
 * Selects the country code list; Unspecified is zero and the default.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANCountryCodeSet : int
	{
		Unspecified = 0,
		ISO31661 = 1,
		Genc = 2,
	}
}
