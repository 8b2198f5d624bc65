/*
 * Three returned-image codes numbered 0 to 2; None is the default value.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NfeReturnedImage
	{

		None = 0,

		Binarized = 1,

		Skeletonized = 2,
	}
}
