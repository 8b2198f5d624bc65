/*
 * Extraction scenario codes 0 to 8 in sequence, plus SelfCheck at 0x3E7, decimal 999.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NExtractionScenario
	{
		NotUsed = 0,
		LowestUsableQualityExtraction = 1,
		OptimizedSpeed = 2,
		Minex = 3,
		MocMinex = 4,
		LatentFinger = 5,
		ContactlessSlap = 6,
		StreamOptimizedSpeed = 7,
		StreamOptimizedAccuracy = 8,
		SelfCheck = 0x3E7,
	}
}
