using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Secure messaging indication of an interindustry class byte (ISO/IEC 7816-4, CLA bits 4-3 of
	/// the first interindustry classes).
	/// </summary>
	[Serializable]
	public enum ApduClassSecureMessaging
	{
		None = 0,
		Proprietary = 1,
		HeaderNotProcessed = 2,
		HeaderAuthenticated = 3
	}
}
