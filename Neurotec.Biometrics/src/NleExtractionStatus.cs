/*
 * Obsolete extraction status codes in bands: detection failures below 100, quality checks from
 * 100, liveness at 200, generalization at 300.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Obsolete("Use NBiometricStatus instead.")]
	public enum NleExtractionStatus
	{
		None = 0,

		TemplateCreated = 1,

		FaceNotDetected = 2,

		EyesNotDetected = 3,

		FaceTooCloseToImageBorder = 4,

		QualityCheckGrayscaleDensityFailed = 100,

		QualityCheckExposureFailed = 101,

		QualityCheckSharpnessFailed = 102,

		LivenessCheckFailed = 200,

		GeneralizationFailed = 300,
	}
}
