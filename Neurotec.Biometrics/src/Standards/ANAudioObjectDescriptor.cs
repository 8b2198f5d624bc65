/*
 * Audio object descriptors; Unspecified is -1, so the zero default is
 * InternalDigitalVoiceDataFile.
 */
using System;
namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANAudioObjectDescriptor : int
	{
		Unspecified = -1,
		InternalDigitalVoiceDataFile = 0,
		ExternalDigitalVoiceDataFile = 1,
		PhysicalMediaObjectDigitalData = 2,
		PhysicalMediaObjectAnalogSignals = 3,
		PhysicalMediaObjectUnknownData = 4,
		NoAudioObject = 5,
	}
}
