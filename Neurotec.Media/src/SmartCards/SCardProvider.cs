using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Kinds of provider a card type names (PC/SC SCARD_PROVIDER_*).
	/// </summary>
	[Serializable]
	public enum SCardProvider
	{
		Primary = 1,
		Csp = 2,
		Ksp = 3
	}
}
