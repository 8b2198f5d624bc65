using System;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Face image warnings against the ICAO photo rules, combined as flags (NLAttributes.IcaoWarnings).
	/// </summary>
	[Serializable]
	[Flags]
	public enum NIcaoWarnings : int
	{
		None = 0,
		RollLeft = 1,
		RollRight = 2,
		YawLeft = 4,
		YawRight = 8,
	}
}
