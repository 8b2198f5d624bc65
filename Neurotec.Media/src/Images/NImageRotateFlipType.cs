using System;

namespace Neurotec.Images
{
	/// <summary>
	/// A clockwise rotation by a multiple of 90 degrees (low two bits) followed by optional flips.
	/// The rotation and flip parts are masked apart, as NImageInfo does.
	/// </summary>
	[Serializable]
	[Flags]
	public enum NImageRotateFlipType
	{
		None = 0,
		Rotate90 = 1,
		Rotate180 = 2,
		Rotate270 = 3,
		FlipHorizontal = 4,
		FlipVertical = 8
	}
}
