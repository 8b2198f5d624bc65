using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// What happens to the card when a connection or transaction ends (PC/SC SCARD_*_CARD).
	/// </summary>
	[Serializable]
	public enum SCardAction
	{
		Leave = 0,
		Reset = 1,
		Unpower = 2,
		Eject = 3
	}
}
