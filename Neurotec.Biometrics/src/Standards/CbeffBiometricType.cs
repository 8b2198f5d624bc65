/*
 * One bit per biometric type, so types combine as flags; Password uses the sign bit through an
 * unchecked cast, which makes it int.MinValue.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable, System.Flags]
	public enum CbeffBiometricType : int
	{
		NoInformationGiven = 0,

		MultipleBiometricTypesUsed = 1,
		Face = 2,
		Voice = 4,
		Finger = 8,
		Iris = 16,
		Retina = 32,
		HandGeometry = 64,
		SignatureSign = 128,
		KeystrokeDynamics = 256,
		LipMovement = 512,
		ThermalFaceImage = 1024,
		ThermalHandImage = 2048,
		Gait = 4096,
		Vein = 8192,
		DNA = 16384,
		Ear = 32768,
		Foot = 65536,
		Scent = 131072,
		/// <summary>
		/// Bits 0x40000 to 0x800000 have no member, and FingerGeometry starts at 2^24.
		/// </summary>
		FingerGeometry = 16777216,
		PalmPrint = 33554432,
		Other = 1073741824,
		Password = unchecked((int)0x80000000),
	}
}
