/*
 * Pattern class codes 1 to 12, then Amputation at 15 and Vendor at 128; 13 and 14 have no member.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifFPatternClass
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
		Amputation = 15,
		Vendor = 128
	}
}
