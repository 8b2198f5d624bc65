/*
 * Holds one page of results plus the total match count. The second constructor copies any sequence
 * into a list, so a lazy query runs once there.
 */
using System.Collections.Generic;
using System.Linq;

namespace Grant.Bio.Api {
    public class PaginatedSearchResponse<T> {
        public List<T> Items      { get; set; }
        public int     TotalCount { get; set; }

        public PaginatedSearchResponse() {}

        public PaginatedSearchResponse(IEnumerable<T> items, int totalCount) {
            Items      = items.ToList();
            TotalCount = totalCount;
        }
    }
}
