using System;

namespace Neurotec.Images
{
	/// <summary>
	/// Colour model of a pixel format, held in the low byte of the packed code (Grayscale8U
	/// 0x00301001, Rgb8U 0x00303003).
	/// </summary>
	[Serializable]
	public enum NPixelType
	{
		Undefined = 0,
		Grayscale = 1,
		Rgb = 3
	}
}
