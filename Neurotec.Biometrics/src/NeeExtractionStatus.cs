/*
 * Obsolete extraction status codes; Succeeded and TemplateCreated share value 1.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Obsolete("Use NBiometricStatus instead.")]
	public enum NeeExtractionStatus
	{
		Succeeded = 1,

		TemplateCreated = 1,

		SegmentationFailed = 2,

		QualityCheckFailed = 100,
	}
}
