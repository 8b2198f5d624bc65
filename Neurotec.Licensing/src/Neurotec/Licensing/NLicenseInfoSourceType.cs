/*
 * Where license information came from: file, dongle, Internet, or unknown.
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicenseInfoSourceType
	{
		Unknown = 0,
		File = 1,
		Dongle = 2,
		Internet = 3,
	};
}
