/*
 * Lists int-coded optimization presets; Default is zero, so an unset field reads as Default.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NAlgorithmOptimization : int
	{
		Default = 0,
		Speed = 1,
		Accuracy = 2,
		EmbeddedSpeed = 3,
		ServerAccuracy = 4,
	}
}
