using System;

namespace Neurotec.SmartCards
{
	/// <summary>
	/// Scope of a resource manager context (PC/SC SCARD_SCOPE_*).
	/// </summary>
	[Serializable]
	public enum SCardScope
	{
		User = 0,
		Terminal = 1,
		System = 2
	}
}
