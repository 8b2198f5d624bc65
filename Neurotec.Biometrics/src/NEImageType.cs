/*
 * Iris image kinds; CroppedAndMasked is 0x07, which also has the Cropped bits 0x03 set.
 */
using System;
using Neurotec.Collections;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NEImageType : int
	{
		Uncropped = 0x01,
		Vga = 0x02,
		Cropped = 0x03,
		CroppedAndMasked = 0x07,
	}
}
