/*
 * Assigns an invite to a user, with a flag to delete the invite.
 */
using System;

namespace Grant.Bio.Api.Invites {
    public class FulfillInviteRequest {
        public Guid UserId       { get; set; }
        public bool DeleteInvite { get; set; }
    }
}
