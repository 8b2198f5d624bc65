using System;

namespace Neurotec.Media
{
	/// <summary>
	/// State of a media reader: Stopped until Start, Running while samples are read, Paused
	/// between Pause and the next Start.
	/// </summary>
	[Serializable]
	public enum NMediaState
	{
		Stopped = 0,
		Paused = 1,
		Running = 2
	}
}
