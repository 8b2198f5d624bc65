/*
 * Licensing service states, from not installed (zero) to paused (seven).
 */
using System;

namespace Neurotec.Licensing
{
	[Serializable]
	public enum NLicensingServiceStatus
	{
		NotInstalled = 0x0,
		Stopped = 0x1,
		StartPending = 0x2,
		StopPending = 0x3,
		Running = 0x4,
		ContinuePending = 0x5,
		PausePending = 0x6,
		Paused = 0x7,
	};
}
