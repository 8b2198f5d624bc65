/*
 * Outcome of obtaining a license, including the case where the server is offline.
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicenseObtainedStatus
	{
		Unknown = 0,
		LicenseObtained = 1,
		LicenseNotObtained = 2,
		ServerOffline = 3,
	};
}
