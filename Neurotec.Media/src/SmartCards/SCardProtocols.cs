using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Card protocols, as bits (PC/SC lite SCARD_PROTOCOL_* values).
	/// </summary>
	[Serializable]
	[Flags]
	public enum SCardProtocols
	{
		Undefined = 0x0000,
		T0 = 0x0001,
		T1 = 0x0002,
		Raw = 0x0004,
		T15 = 0x0008,
		Any = T0 | T1
	}
}
