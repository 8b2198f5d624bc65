/*
 * Lists anomalous-matching modes as int codes, where None is zero and the default.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NAnomalousMatchingMode : int
	{
		None = 0,
		SingleRecord = 1,
		SourceImage = 2,
		Modality = 3,
	}
}
