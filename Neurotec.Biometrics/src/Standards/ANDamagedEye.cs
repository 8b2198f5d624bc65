/*
 * Damaged eye codes where Unspecified, zero, is the default value.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANDamagedEye : int
	{
		Unspecified = 0,
		Missing = 1,
		UnableToCapture = 2,
	}
}
