/*
 * Reasons an invite email was not sent; InternalServerError is zero.
 */
namespace Grant.Bio.Api.Invites {
    public enum InviteSendFailResons {
        InternalServerError,
        EmailDisabled
    }
}
