/*
 * Kinds of license information, from zero for unknown to eight for parametric serial.
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicenseInfoType
	{
		Unknown = 0,
		SerialNumber = 1,
		HardwareId = 2,
		License = 3,
		CompanyFileLicense = 4,
		InternetLicense = 5,
		ParametricLicense = 6,
		ParametricHardwareId = 7,
		ParametricSerial = 8,
	};
}
