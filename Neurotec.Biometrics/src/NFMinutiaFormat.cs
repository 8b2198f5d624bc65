/*
 * Flag bits 1, 2 and 4 for optional minutia data, combinable with OR.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Flags]
	public enum NFMinutiaFormat : int
	{
		None = 0,
		HasQuality = 1,
		HasCurvature = 2,
		HasG = 4,
	}
}
