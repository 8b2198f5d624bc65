/*
 * Values 0, 1 and 2, so ConvexHull, being zero, is the default value.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Flags]
	public enum NFMinutiaTruncationAlgorithm
	{
		ConvexHull = 0,
		CenterOfMass = 1,
		QualityAndCenterOfMass = 2,
	}
}
