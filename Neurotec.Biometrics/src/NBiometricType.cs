/*
 * Flag bits for biometric modalities, one bit per modality, with alias members that reuse an
 * existing bit under a second name.
 */
using System;
using Neurotec.Collections;
using Neurotec;
using Neurotec.IO;

namespace Neurotec.Biometrics
{
	[Serializable, Flags]
	public enum NBiometricType : int
	{
		None = 0,
		MultipleBiometrics = 0x00000001,
		Face = 0x00000002,
		/// <summary>
		/// Aliases such as FacialFeatures share their value with another member, so Enum.ToString
		/// may print either name for 0x2.
		/// </summary>
		FacialFeatures = Face,
		Voice = 0x00000004,
		Finger = 0x00000008,
		Fingerprint = Finger,
		Iris = 0x00000010,
		Retina = 0x00000020,
		HandGeometry = 0x00000040,
		SignatureOrSign = 0x00000080,
		SignatureDynamics = SignatureOrSign,
		Keystroke = 0x00000100,
		KeystrokeDynamics = Keystroke,
		LipMovement = 0x00000200,
		ThermalFace = 0x00000400,
		ThermalHand = 0x00000800,
		ThermalFaceImage = ThermalFace,
		ThermalHandImage = ThermalHand,
		Gait = 0x00001000,
		Scent = 0x00002000,
		BodyOdor = Scent,
		Dna = 0x00004000,
		Ear = 0x00008000,
		EarShape = Ear,
		FingerGeometry = 0x00010000,
		Palm = 0x00020000,
		PalmPrint = Palm,
		Vein = 0x00040000,
		VeinPattern = Vein,
		Foot = 0x00080000,
		FootPrint = Foot,
		PalmGeometry = 0x00100000,
		/// <summary>
		/// All is 0x001FFFFF, the 21 bits from MultipleBiometrics (0x1) through PalmGeometry
		/// (0x100000); a bit above 20 would lie outside this mask.
		/// </summary>
		All = 0x001FFFFF,
	}
}
