using System;

namespace Neurotec.Sound
{
	/// <summary>
	/// Channel layout of a sound format, held in the low byte of the packed code (Mono16S
	/// 0x00411001, Stereo16S 0x00412002).
	/// </summary>
	[Serializable]
	public enum NSoundType
	{
		Undefined = 0,
		Mono = 1,
		Stereo = 2
	}
}
