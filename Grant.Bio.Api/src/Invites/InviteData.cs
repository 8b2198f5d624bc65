/*
 * Invite input holding only the access to grant.
 */
namespace Grant.Bio.Api.Invites {
    public class InviteData {
        public InviteAccess Access { get; set; }
    }
}
