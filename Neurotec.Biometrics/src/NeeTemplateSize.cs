/*
 * Two template size codes: Compact is zero, Normal is 128.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NeeTemplateSize
	{
		Compact = 0,

		Normal = 128,
	}
}
