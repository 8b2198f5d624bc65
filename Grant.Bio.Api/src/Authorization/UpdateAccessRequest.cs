/*
 * Request setting the access level of the given agent.
 */
using System;

namespace Grant.Bio.Api.Authorization {
    public class UpdateAccessRequest {
        public Guid         AgentId { get; set; }
        public AccessLevels Access  { get; set; }
    }
}
