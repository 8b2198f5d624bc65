using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// How a connection shares the card with other applications (PC/SC SCARD_SHARE_*).
	/// </summary>
	[Serializable]
	public enum SCardShare
	{
		Exclusive = 1,
		Shared = 2,
		Direct = 3
	}
}
