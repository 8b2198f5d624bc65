/*
 * Records one event in a subscription: an integer id, when it happened, its type, the entity it
 * touched and text details. AgentId is nullable, so an event may lack an acting agent.
 */
using System;

namespace Grant.Bio.Api.Events {
    public class EventModel {
        public int              Id             { get; set; }
        public Guid             SubscriptionId { get; set; }
        public Guid?            AgentId        { get; set; }
        public DateTimeOffset   Date           { get; set; }
        public EventTypes       Type           { get; set; }
        public EntityTypes      EntityType     { get; set; }
        public Guid             EntityId       { get; set; }
        public string           Details        { get; set; }
    }
}
