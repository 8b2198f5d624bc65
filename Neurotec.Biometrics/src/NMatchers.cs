using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Provides methods for checking biometric features matchers.
	/// </summary>
	[Obsolete("Use Neurotec.Biometrics.NBiometrics instead.")]
	public static class NMatchers
	{
		/// <summary>
		/// Gets NLibraryInfo for biometric features matchers.
		/// </summary>
		/// <returns>NLibraryInfo for biometric features matchers.</returns>
		public static NLibraryInfo GetInfo()
		{
			// Same delegation as the other obsolete wrappers, so all three report identical
			// library info.
			return NBiometrics.GetInfo();
		}
	}
}
