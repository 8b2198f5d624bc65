/*
 * Returns the invite, its claim code, whether an email was sent, and a nullable reason for when
 * sending failed.
 */
namespace Grant.Bio.Api.Invites {
    public class CreateInviteResponse {
        public InviteModel       Invite         { get; set; }
        public string            ClaimCode      { get; set; }
        public bool              EmailSent      { get; set; }
        public InviteSendFailResons?   SendFailReason { get; set; }
    }
}
