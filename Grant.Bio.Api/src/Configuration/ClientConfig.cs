/*
 * Client-side settings: OpenID Connect options, the name of the header carrying the subscription,
 * two special subscription ids, an email switch and a cap on how many subscriptions are shown.
 */
using System;

namespace Grant.Bio.Api.Configuration {
    public class ClientConfig {
        public ClientOidcConfig  Oidc                        { get; set; }
        public string            SubscriptionHeader          { get; set; }
        public Guid              SubscriptionRoot            { get; set; }
        public Guid              SubscriptionNoFilter        { get; set; }
        public bool              EmailEnabled                { get; set; }
        public int               MaxShowingSubscriptions     { get; set; }
    }
}
