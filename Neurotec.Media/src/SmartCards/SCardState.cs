using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// State of a connected card as SCardStatus reports it (PC/SC lite values, one bit each).
	/// </summary>
	[Serializable]
	[Flags]
	public enum SCardState
	{
		Unknown = 0x0001,
		Absent = 0x0002,
		Present = 0x0004,
		Swallowed = 0x0008,
		Powered = 0x0010,
		Negotiable = 0x0020,
		Specific = 0x0040
	}
}
