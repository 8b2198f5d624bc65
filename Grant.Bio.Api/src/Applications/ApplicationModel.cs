/*
 * Describes an application by id, name and a subscription id, with Subscriptions listing each
 * subscription it reaches and the access level held there.
 */
using Grant.Bio.Api.Authorization;
using System;
using System.Collections.Generic;

namespace Grant.Bio.Api.Applications {
    public class ApplicationModel {
        public Guid                             Id               { get; set; }
        public Guid                             SubscriptionId   { get; set; }
        public string                           Name             { get; set; }
        public List<SubscriptionAccessModel>    Subscriptions    { get; set; }
    }
}
