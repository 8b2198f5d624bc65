/*
 * Pairs a subscription id with an access level on it.
 */
using System;

namespace Grant.Bio.Api.Authorization {
    public class SubscriptionAccessModel {
        public Guid         SubscriptionId { get; set; }
        public AccessLevels Access         { get; set; }
    }
}
