/*
 * Invites an email address with the access it should receive.
 */
namespace Grant.Bio.Api.Invites {
    public class CreateInviteRequest {
        public string       EmailAddress { get; set; }
        public InviteAccess Access       { get; set; }
    }
}
