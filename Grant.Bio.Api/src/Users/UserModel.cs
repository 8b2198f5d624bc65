/*
 * Describes a user by id, subject string, display name and email address, plus the subscriptions
 * the user can reach with the access level held on each.
 */
using Grant.Bio.Api.Authorization;
using System;
using System.Collections.Generic;

namespace Grant.Bio.Api.Users {
    public class UserModel {
        public Guid                             Id            { get; set; }
        public string                           Subject       { get; set; }
        public string                           Name          { get; set; }
        public string                           EmailAddress  { get; set; }
        public List<SubscriptionAccessModel>    Subscriptions { get; set; }
    }
}
