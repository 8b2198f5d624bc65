/*
 * Names the ten fingers, numbered one to ten from left thumb to right little finger, each coded by
 * hand letter then finger letter.
 */
using Lacuna.DataAnnotations;

namespace Grant.Bio.Api {
    public enum Fingers {
        [Code("LT")]
        LeftThumb = 1,

        [Code("LI")]
        LeftIndex,

        [Code("LM")]
        LeftMiddle,

        [Code("LR")]
        LeftRing,

        [Code("LL")]
        LeftLittle,

        [Code("RT")]
        RightThumb,

        [Code("RI")]
        RightIndex,

        [Code("RM")]
        RightMiddle,

        [Code("RR")]
        RightRing,

        [Code("RL")]
        RightLittle,
    }
}
