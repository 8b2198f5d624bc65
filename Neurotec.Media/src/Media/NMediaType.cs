using System;

namespace Neurotec.Media
{
	/// <summary>
	/// Kinds of media a source, format or reader carries. The values are bits, so a reader can be
	/// asked for several kinds at once; IsMediaTypeValidSingle accepts exactly one bit.
	/// </summary>
	[Serializable]
	[Flags]
	public enum NMediaType
	{
		Audio = 0x01,
		Video = 0x02
	}
}
