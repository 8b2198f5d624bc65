/*
 * Access an invite grants: a single subscription access level.
 */
namespace Grant.Bio.Api.Invites {
    public class InviteAccess {
        public AccessLevels SubscriptionAccess { get; set; }
    }
}
