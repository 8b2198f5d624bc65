/*
 * Describes an agent by id, display name and whether it is a user or an application.
 */
using System;


namespace Grant.Bio.Api.Agents {
    public class AgentModel {
        public Guid         Id      { get; set; }
        public AgentTypes   Type    { get; set; }
        public string       Name    { get; set; }
    }
}
