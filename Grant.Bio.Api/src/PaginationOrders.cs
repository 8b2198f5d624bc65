/*
 * Sort direction for paged searches; Asc is zero and is the default.
 */
namespace Grant.Bio.Api {
    public enum PaginationOrders {
        Asc = 0,
        Desc = 1
    }
}
