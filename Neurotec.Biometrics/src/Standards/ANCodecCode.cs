/*
 * Codec codes 0 to 7, where the four mu-law and A-law members, 4 to 7, differ by sample order.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANCodecCode : int
	{
		LinearPcm = 0,
		CodecTypeReference = 1,
		Other = 2,
		FloatingPointLinearPcm = 3,
		ULawWithForwardOrderDigitalSamples = 4,
		ULawWithReverseOrderDigitalSamples = 5,
		ALawWithForwardOrderDigitalSamples = 6,
		ALawWithReverseOrderDigitalSamples = 7,
	}
}
