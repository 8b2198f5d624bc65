/*
 * Int codes for canonical face poses; Legacy is zero and so the default value.
 */
using System;
using Neurotec.Collections;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NCanonicalFacePosition : int
	{
		Legacy = 0,
		Portrait = 1,
		HalfProfileRight = 2,
		HalfProfileLeft = 3,
		ProfileRight = 4,
		ProfileLeft = 5,
	}
}
