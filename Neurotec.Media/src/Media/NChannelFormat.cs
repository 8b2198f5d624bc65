using System;

namespace Neurotec.Media
{
	/// <summary>
	/// Number type of each channel, held in bits 16-19 of the packed sample format code
	/// (Grayscale8U 0x00301001, Grayscale8S 0x00311001, Grayscale32F 0x00521001).
	/// </summary>
	[Serializable]
	public enum NChannelFormat
	{
		Unsigned = 0,
		Signed = 1,
		FloatingPoint = 2
	}
}
