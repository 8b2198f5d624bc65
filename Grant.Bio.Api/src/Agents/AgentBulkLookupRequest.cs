/*
 * Request body listing the agent ids to look up in one call.
 */
using System;
using System.Collections.Generic;

namespace Grant.Bio.Api.Agents {
    public class AgentBulkLookupRequest {
        public List<Guid>   Ids     { get; set; }
    }
}
