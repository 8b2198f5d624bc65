/*
 * Pairs an agent id with the access level it holds.
 */
using System;


namespace Grant.Bio.Api.Authorization {
    public class AgentAccessModel {
        public Guid         AgentId { get; set; }
        public AccessLevels Access  { get; set; }
    }
}
