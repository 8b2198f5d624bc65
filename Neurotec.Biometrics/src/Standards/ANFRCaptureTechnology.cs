/*
 * Lists friction ridge capture technologies with codes 0 to 22, where 0 is Unknown and unspecified
 * is kept apart at 255.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANFRCaptureTechnology
	{
		Unknown = 0,
		Other = 1,
		ScannedInkOnPaper = 2,
		OpticalTirBrightField = 3,
		OpticalTirDarkField = 4,
		OpticalDirectImagingNative = 5,
		OpticalDirectImagingLowFrequency = 6,
		Imaging3DHighFrequency = 7,
		/// <summary>
		/// Value 8 has no member, so the numbering jumps from 7 to 9 here.
		/// </summary>
		Capacitive = 9,
		CapacitiveRF = 10,
		OpticalDirectImagingElectroLuminescent = 11,
		ReflectedUltrasonicImage = 12,
		UltrasonicImpediography = 13,
		ThermalImaging = 14,
		DirectPressureSensitive = 15,
		IndirectPressure = 16,
		LiveTape = 17,
		LatentImpression = 18,
		LatentPhoto = 19,
		LatentMoldedImpression = 20,
		LatentTracing = 21,
		LatentLift = 22,
		Unspecified = 255
	}
}
