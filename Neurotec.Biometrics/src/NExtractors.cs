using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Provides methods and attributes for checking biometric features extractors.
	/// </summary>
	[Obsolete("Use Neurotec.Biometrics.NBiometrics instead.")]
	public static class NExtractors
	{
		/// <summary>
		/// Gets NLibraryInfo for biometric features extractors.
		/// </summary>
		/// <returns>NLibraryInfo for biometric features extractors.</returns>
		public static NLibraryInfo GetInfo()
		{
			// Extractors no longer report separate info; this returns exactly what
			// NBiometrics.GetInfo gives, keeping old callers compiling.
			return NBiometrics.GetInfo();
		}
	}
}
