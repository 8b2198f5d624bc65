/*
 * Int codes 0 to 31 for where an image, video or audio sample came from, grouped by medium.
 */
using System;
namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANAcquisitionSourceType : int
	{
		Unspecified = 0,
		StaticDigitalImageFromUnknownSource = 1,
		StaticDigitalImageFromDigitalCamera = 2,
		StaticDigitalImageFromScanner = 3,
		/// <summary>
		/// Codes 4 to 6 are single video frames, and 7 to 10 are whole video sequences.
		/// </summary>
		SingleVideoFrameFromUnknownSource = 4,
		SingleVideoFrameFromAnalogCamera = 5,
		SingleVideoFrameFromDigitalCamera = 6,
		VideoSequenceFromUnknownSource = 7,
		VideoSequenceFromAnalogCameraInAnalogFormat = 8,
		VideoSequenceFromAnalogSourceInDigitalFormat = 9,
		VideoSequenceFromDigitalCamera = 10,
		ComputerScreenImageCapture = 11,
		/// <summary>
		/// Codes 12 to 14 cover audio recorders, and 15 to 18 cover telephone sources.
		/// </summary>
		AnalogAudioRecordingDeviceInAnalogForm = 12,
		AnalogAudioRecordingDeviceInDigitalForm = 13,
		DigitalAudioRecordingDevice = 14,
		LandlineTelephoneBothSenderAndReceiver = 15,
		MobileTelephoneBothSenderAndReceiver = 16,
		SatelliteTelephoneBothSenderAndReceiver = 17,
		TelephoneUnknownOrMixedSource = 18,
		/// <summary>
		/// Codes 19 to 21 are television and 23 to 29 are radio bands, with Voip at 22 between
		/// them.
		/// </summary>
		TelevisionNstc = 19,
		TelevisionPal = 20,
		TelevisionOther = 21,
		Voip = 22,
		RadioTransmissionShortWave = 23,
		RadioTransmissionAmateurRadio = 24,
		RadioTransmissionFm = 25,
		RadioTransmissionLongWave = 26,
		RadioTransmissionAm = 27,
		RadioTransmissionAircraftFrequencies = 28,
		RadioTransmissionShipAndCoastalStationFrequencies = 29,
		VendorSpecificCaptureFormat = 30,
		Other = 31,
	}
}
