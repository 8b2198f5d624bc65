/*
 * Response mapping agent ids to their agent models, keyed by id.
 */
using System;
using System.Collections.Generic;

namespace Grant.Bio.Api.Agents {
    public class AgentBulkLookupResponse {
        public Dictionary<Guid, AgentModel>         Agents      { get; set; }
    }
}
