/*
 * Int codes for fingerprint pattern classes, with Unknown as zero.
 */
using System;
using System.Xml.Serialization;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NFPatternClass : int
	{
		Unknown = 0,
		PlainArch = 1,
		TentedArch = 2,
		RadialLoop = 3,
		UlnarLoop = 4,
		PlainWhorl = 5,
		CentralPocketLoop = 6,
		DoubleLoop = 7,
		AccidentalWhorl = 8,
		Whorl = 9,
		RightSlantLoop = 10,
		LeftSlantLoop = 11,
		Scar = 12,
		/// <summary>
		/// Values 13 and 14 are unassigned, so Amputation at 15 follows Scar at 12.
		/// </summary>
		Amputation = 15,
	}
}
