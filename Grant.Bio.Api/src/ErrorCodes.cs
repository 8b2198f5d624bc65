/*
 * Error codes an API error can carry. Unknown is the first member with value zero, and ErrorModel
 * falls back to it when a code's name matches no member.
 */
namespace Grant.Bio.Api {
    public enum ErrorCodes {
        Unknown,
        SubscriptionNotFound,
        SubscriptionRequired,
        ApplicationNotFound,
        BadSubscription,
        NormalSubscriptionRequired,
        NotRegistered,
        AgentNotFound,
        AgentIsNotUser,
        InviteNotFound,
        ApplicationKeyNotFound,
        ApplicationDeleted,
        ApplicationNameExists,
        UserNotFound,
        InvalidClaimCode,
        SearchNotSupported,
        EmailDisabled,
        HttpsRequired,
        BioDataNotFound,
        BioDataAlreadyConfirmed,
        LicenseUnavailable,
    }
}
