/*
 * Validity of license information; zero means the status is unknown.
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicenseInfoStatus
	{
		Unknown = 0,
		Valid = 1,
		Invalid = 2,
	};
}
