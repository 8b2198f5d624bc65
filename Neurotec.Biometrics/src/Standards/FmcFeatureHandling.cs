/*
 * Bit flags for optional card feature data; values can be combined.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Obsolete("Use FmcrFeatureHandling instead.")]
	[Serializable]
	[Flags]
	public enum FmcFeatureHandling
	{
		/// <summary>
		/// Each member after None is a distinct power of two, so RidgeCounts | CellQuality equals
		/// 9.
		/// </summary>
		None = 0,
		RidgeCounts = 1,
		CorePoints = 2,
		DeltaPoints = 4,
		CellQuality = 8,
	}
}
