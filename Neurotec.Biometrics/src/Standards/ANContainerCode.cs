/*
 * Container format codes with Raw as 0, the default; named formats follow from 3.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANContainerCode : int
	{
		Raw = 0,
		Reference = 1,
		Other = 2,
		Wav = 3,
		MobileVideo3GP3G2 = 4,
		Aiff = 5,
		Mp3 = 6,
		NistSphere = 7,
		QuickTime = 8,
		VideoForWindows = 9,
		Vorbis = 10,
		WinMediaType1 = 11,
		WinMediaType2 = 12,
		Mpeg4 = 13,
	}
}
