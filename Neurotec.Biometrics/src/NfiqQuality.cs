/*
 * NFIQ levels where a lower number means better quality, from 1 Excellent to 5 Poor, with 0 as
 * Unknown.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NfiqQuality : int
	{
		Poor = 5,
		Fair = 4,
		Good = 3,
		VeryGood = 2,
		Excellent = 1,
		Unknown = 0,
	}
}
