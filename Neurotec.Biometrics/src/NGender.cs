/*
 * Gender codes where Unspecified is 0 and Unknown is 255, the byte maximum.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NGender
	{
		Unspecified = 0,
		Male = 1,
		Female = 2,
		Unknown = 255,
	}
}
