/*
 * Holds BER tags for minutiae count, minutiae order and the feature handling indicator. Each one
 * is obsolete in favor of an SCardBitBhtBaptTags member.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	public static class FmcBitBhtBaptTags
	{
		[Obsolete("Use SCardBitBhtBaptTags.FeatureCountOrLength instead.")]
		public static readonly Neurotec.SmartCards.BerTag NumberOfMinutiae = (Neurotec.SmartCards.BerTag)129;
		[Obsolete("Use SCardBitBhtBaptTags.FeatureOrder instead.")]
		public static readonly Neurotec.SmartCards.BerTag MinutiaeOrder = (Neurotec.SmartCards.BerTag)130;
		[Obsolete("Use SCardBitBhtBaptTags.ExtendedFeatureHandlingIndicator instead.")]
		public static readonly Neurotec.SmartCards.BerTag FeatureHandlingIndicator = (Neurotec.SmartCards.BerTag)131;
	}
}
