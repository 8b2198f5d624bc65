/*
 * A profile: an admin access level plus subscriptions with their full details and access levels.
 */
using Grant.Bio.Api.Authorization;
using System.Collections.Generic;

namespace Grant.Bio.Api.Profile {
    public class ProfileModel {
        public AccessLevels                             AdminAccess   { get; set; }
        public List<SubscriptionAccessDetailedModel>    Subscriptions { get; set; }
    }
}
