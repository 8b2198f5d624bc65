/*
 * Column types as single-bit codes 1, 2 and 4, with None as zero.
 */
using System;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NDBType : int
	{
		None = 0x00,
		String = 0x01,
		Integer = 0x02,
		Blob = 0x04,
	}
}
