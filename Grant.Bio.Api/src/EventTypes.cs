/*
 * Kinds of event, numbered from zero, each tagged with an entity prefix plus an action letter,
 * such as SUB_C for a created subscription. The prefixes SUB, USR, APP and INV match the
 * EntityTypes codes.
 */
using Lacuna.DataAnnotations;

namespace Grant.Bio.Api {
    public enum EventTypes {
        [Code("SUB_C")]
        SubscriptionCreated = 0,

        [Code("SUB_U")]
        SubscriptionUpdated,

        [Code("SUB_D")]
        SubscriptionDeleted,

        [Code("APK_C")]
        ApplicationKeyCreated,

        [Code("APK_D")]
        ApplicationKeyDeleted,

        [Code("APP_C")]
        ApplicationCreated,

        [Code("APP_D")]
        ApplicationDeleted,

        [Code("SUA_U")]
        SubscriptionAccessUpdated,

        [Code("USR_R")]
        UserRegistered,

        [Code("INV_C")]
        InviteCreated,

        [Code("INV_U")]
        InviteUpdated,

        [Code("INV_D")]
        InviteDeleted,

        [Code("INV_F")]
        InviteFulfilled,
    }
}
