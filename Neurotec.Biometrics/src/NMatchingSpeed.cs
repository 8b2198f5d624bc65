/*
 * Speed levels spaced at 0, 128 and 256, so the values between them are unnamed.
 */
using System;
using System.Xml.Serialization;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NMatchingSpeed : int
	{
		Low = 0,
		Medium = 128,
		High = 256,
	}
}
