/*
 * Holds six fixed BER tags, 0x90 through 0x95, each created from an integer by implicit conversion
 * and shared read-only by all callers.
 */
using Neurotec.SmartCards;

namespace Neurotec.Biometrics.Standards
{
    public static class FmcrBdtTags
    {
        public static readonly BerTag FingerMinutiaeData = 0x90;
        public static readonly BerTag RidgeCountData = 0x91;
        public static readonly BerTag CorePointData = 0x92;
        public static readonly BerTag DeltaPointData = 0x93;
        public static readonly BerTag CellQualityData = 0x94;
        public static readonly BerTag ImpressionType = 0x95;
    }
}
