/*
 * Matching scenario codes; Minex stands apart at 0x80, that is 128.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NMatchingScenario
	{
		NotUsed = 0,
		LatentFinger = 1,
		FingerFastMatcherLicense = 2,
		Minex = 0x80,
	}
}
