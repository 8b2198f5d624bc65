/*
 * Describes an invite: its id, owning subscription, target email address and the access it grants.
 */
using System;

namespace Grant.Bio.Api.Invites {
    public class InviteModel {
        public Guid         Id             { get; set; }
        public Guid         SubscriptionId { get; set; }
        public string       EmailAddress   { get; set; }
        public InviteAccess Access         { get; set; }
    }
}
