/*
 * Describes a subscription by id and name.
 */
using System;

namespace Grant.Bio.Api.Subscriptions {
    public class SubscriptionModel {
        public Guid   Id   { get; set; }
        public string Name { get; set; }
    }
}
