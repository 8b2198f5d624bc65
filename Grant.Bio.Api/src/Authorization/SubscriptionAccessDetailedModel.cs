/*
 * Pairs a full subscription model with an access level, unlike the id-only
 * SubscriptionAccessModel.
 */
using Grant.Bio.Api.Subscriptions;

namespace Grant.Bio.Api.Authorization {
    public class SubscriptionAccessDetailedModel {
        public SubscriptionModel Subscription { get; set; }
        public AccessLevels      Access       { get; set; }
    }
}
