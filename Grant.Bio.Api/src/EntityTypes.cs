/*
 * Kinds of entity, numbered from one, each tagged with a three-letter code.
 */
using Lacuna.DataAnnotations;

namespace Grant.Bio.Api {
    public enum EntityTypes {
        [Code("SUB")]
        Subscription = 1,

        [Code("USR")]
        User,

        [Code("APP")]
        Application,

        [Code("INV")]
        Invite,
    }
}
