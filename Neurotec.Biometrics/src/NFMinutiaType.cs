/*
 * Int codes for minutia kinds; Unknown is zero and so the default.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NFMinutiaType : int
	{
		Unknown = 0,
		End = 1,
		Bifurcation = 2,
		Other = 3,
	}
}
