using System;

namespace Neurotec.Media
{
	/// <summary>
	/// Extra channel of a sample format, held in bits 8-11 of the packed code (RgbA8U is
	/// 0x00304103, RgbPA8U 0x00304203). PAlpha and AssociatedAlpha name the same premultiplied
	/// alpha channel.
	/// </summary>
	[Serializable]
	public enum NExtraChannel
	{
		None = 0,
		Alpha = 1,
		PAlpha = 2,
		AssociatedAlpha = PAlpha
	}
}
