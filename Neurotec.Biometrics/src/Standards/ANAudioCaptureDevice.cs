/*
 * Audio capture device codes; Unspecified is -1 and Unknown is 0, the default value.
 */
using System;
namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANAudioCaptureDevice : int
	{
		Unspecified = -1,
		Unknown = 0,
		Array = 1,
		MultipleStyleMicrophones = 2,
		Earbud = 3,
		BodyWire = 4,
		Microphone = 5,
		Handset = 6,
		Headset = 7,
		SpeakerPhone = 8,
		LapelMicrophone = 9,
		Other = 10,
	}
}
