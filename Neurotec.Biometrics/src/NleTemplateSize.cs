/*
 * Template size codes; Compact is 1 here, while NeeTemplateSize.Compact is 0.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NleTemplateSize
	{
		Small = 0,

		Compact = 1,

		Medium = 64,

		Large = 128,
	}
}
