/*
 * Search query with paging: Limit is ten unless set, Offset defaults to zero and Order to
 * ascending.
 */
namespace Grant.Bio.Api {
    public class PaginatedSearchParams {
        public const int DefaultLimit = 10;

        public string             Q      { get; set; }
        public int                Limit  { get; set; } = DefaultLimit;
        public int                Offset { get; set; }
        public PaginationOrders   Order  { get; set; }
    }
}
