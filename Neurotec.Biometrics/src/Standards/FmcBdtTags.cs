/*
 * Holds BER tag constants for the data objects of a card template. The values run consecutively
 * from 144 to 149, one per kind of data: minutiae, ridge counts, core points, delta points, cell
 * quality and impression type.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Obsolete("Use FmcrBdtTags instead.")]
	public static class FmcBdtTags
	{
		/// <summary>
		/// Each tag is a static readonly field cast from an int, not a const.
		/// </summary>
		public static readonly Neurotec.SmartCards.BerTag FingerMinutiaeData = (Neurotec.SmartCards.BerTag)144;
		public static readonly Neurotec.SmartCards.BerTag RidgeCountData = (Neurotec.SmartCards.BerTag)145;
		public static readonly Neurotec.SmartCards.BerTag CorePointData = (Neurotec.SmartCards.BerTag)146;
		public static readonly Neurotec.SmartCards.BerTag DeltaPointData = (Neurotec.SmartCards.BerTag)147;
		public static readonly Neurotec.SmartCards.BerTag CellQualityData = (Neurotec.SmartCards.BerTag)148;
		public static readonly Neurotec.SmartCards.BerTag ImpressionType = (Neurotec.SmartCards.BerTag)149;
	}
}
