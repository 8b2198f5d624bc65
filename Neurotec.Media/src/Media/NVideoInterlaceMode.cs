using System;

namespace Neurotec.Media
{
	/// <summary>
	/// How the lines of a video frame are ordered: whole frames, or two interleaved fields with
	/// the upper or the lower one first.
	/// </summary>
	[Serializable]
	public enum NVideoInterlaceMode
	{
		Progressive = 0,
		UpperFieldFirst = 1,
		LowerFieldFirst = 2
	}
}
