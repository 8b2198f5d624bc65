/*
 * Template size levels: Compact 0, Small 64, Medium 128 and Large 256.
 */
using System;
using Neurotec.Collections;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NTemplateSize : int
	{
		Compact = 0,
		Small = 64,
		Medium = 128,
		Large = 256,
	}
}
