/*
 * Flags for face properties with Specified at 0x1; for example, Specified | Glasses | Beard gives
 * 0x0B.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable, System.Flags]
	public enum BdifFaceProperties
	{
		NotSpecified = 0x00000000,
		Specified = 0x00000001,
		Glasses = 0x00000002,
		Mustache = 0x00000004,
		Beard = 0x00000008,
		TeethVisible = 0x00000010,
		Blink = 0x00000020,
		MouthOpen = 0x00000040,
		LeftEyePatch = 0x00000080,
		RightEyePatch = 0x00000100,
		BothEyePatch = 0x00000200,
		DarkGlasses = 0x00000400,
		DistortingCondition = 0x00000800,
		HeadCoverings = 0x00001000,
		/// <summary>
		/// Hat, Scarf and NoEar start at 0x01000000, leaving bits 0x2000 to 0x00800000 unused.
		/// </summary>
		Hat = 0x01000000,
		Scarf = 0x02000000,
		NoEar = 0x04000000
	}
}
