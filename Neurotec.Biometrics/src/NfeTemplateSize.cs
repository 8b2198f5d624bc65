/*
 * Four template size codes; Small is zero and so the default.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NfeTemplateSize
	{
		Small = 0,

		SmallMedium = 64,

		LargeMedium = 128,

		Large = 256,
	}
}
