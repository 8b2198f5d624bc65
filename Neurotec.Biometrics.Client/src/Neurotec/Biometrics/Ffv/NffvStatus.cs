/*
 * Declares a serializable enum of status codes, with zero as None and the others as explicit
 * integer values.
 */
using System;
using System.Diagnostics.CodeAnalysis;

// ReSharper disable once CheckNamespace
namespace Neurotec.Biometrics.Ffv
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	[Serializable]
	public enum NffvStatus
	{
		None = 0,
		TemplateCreated = 1,
		NoScanner = 2,
		ScannerTimeout = 3,
		UserCanceled = 4,
		/// <summary>
		/// This value is 100, set apart from the consecutive codes 0 to 4.
		/// </summary>
		QualityCheckFailed = 100
	}
}
