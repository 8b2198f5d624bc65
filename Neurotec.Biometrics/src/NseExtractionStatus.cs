/*
 * Obsolete status codes; unlike the other enums here, not marked Serializable.
 */
using System;

namespace Neurotec.Biometrics
{
	[Obsolete("Use NBiometricStatus instead.")]
	public enum NseExtractionStatus
	{
		None = 0,

		TemplateCreated = 1,

		TooFewFeatures = 90,
	}
}
