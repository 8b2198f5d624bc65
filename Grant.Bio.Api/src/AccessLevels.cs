/*
 * Ranks access from none to owner; numeric values rise in steps of ten, each level tagged with a
 * short code.
 */
using Lacuna.DataAnnotations;

namespace Grant.Bio.Api {
    public enum AccessLevels {
        [Code("0")]
        None = 0,

        [Code("R")]
        Read = 10,

        [Code("W")]
        ReadWrite = 20,

        [Code("O")]
        Owner = 30,
    }
}
