/*
 * Serializable image kind codes with explicit values 1, 2, 3 and 7.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NeeImageKind
	{
		Uncropped = 1,

		Vga = 2,

		Cropped = 3,

		CroppedAndMasked = 7,
	}
}
