/*
 * Lists the resampling choices from fastest to best quality, plus a default.
 */
using System.Security;
using Neurotec.Interop;

namespace Neurotec.Sound.Processing
{
	public enum NSoundResampleMethod
	{
		Default = 0,
		Fastest = 1,
		MediumQuality = 2,
		BestQuality = 3,
	}
}
