using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Provides methods for checking biometric templates library state.
	/// </summary>
	[Obsolete("Use Neurotec.Biometrics.NBiometrics instead.")]
	public static class NTemplates
	{
		/// <summary>
		/// Gets NLibraryInfo for biometric templates library.
		/// </summary>
		/// <returns>NLibraryInfo for biometric templates library.</returns>
		public static NLibraryInfo GetInfo()
		{
			// Forwards to NBiometrics, so callers get the unified library's info rather than
			// anything specific to templates.
			return NBiometrics.GetInfo();
		}
	}
}
