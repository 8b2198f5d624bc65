/*
 * Flag bits with the same values as the matching NBiometricType members from 0x1 to 0x80000,
 * without PalmGeometry or an All mask, so a cast between the two keeps each bit.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable, Flags]
	public enum ANBiometricType : int
	{
		NoInformationGiven = 0x000,
		MultipleBiometricsUsed = 0x001,
		FacialFeatures = 0x002,
		Voice = 0x004,
		Fingerprint = 0x008,
		Iris = 0x010,
		Retina = 0x020,
		HandGeometry = 0x040,
		SignatureDynamics = 0x080,
		KeystrokeDynamics = 0x100,
		LipMovement = 0x200,
		ThermalFaceImage = 0x400,
		ThermalHandImage = 0x800,
		Gait = 0x1000,
		BodyOdor = 0x2000,
		Dna = 0x4000,
		EarShape = 0x8000,
		FingerGeometry = 0x10000,
		PalmPrint = 0x20000,
		VeinPattern = 0x40000,
		FootPrint = 0x80000,
	}
}
