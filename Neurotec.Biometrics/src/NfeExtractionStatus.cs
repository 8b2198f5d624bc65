/*
 * Obsolete status codes; no member is zero, so default values are unnamed.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Obsolete("Use NBiometricStatus instead.")]
	public enum NfeExtractionStatus
	{

		TemplateCreated = 1,

		TooFewMinutiae = 90,

		QualityCheckFailed = 100,

		MatchingFailed = 200,
	}
}
