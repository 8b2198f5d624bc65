/*
 * Names the template layouts as int codes, with Proprietary as zero, the default value.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum BiometricTemplateFormat : int
	{
		Proprietary = 0,
		MocCompact = 1,
		MocNormal = 2,
	}
}
