/*
 * Application input: a required name plus the access level it is given on the subscription.
 */
using Grant.Bio.Api.Authorization;
using System.ComponentModel.DataAnnotations;

namespace Grant.Bio.Api.Applications {
    public class ApplicationData {
        [Required]
        public string       Name           { get; set; }
        public AccessLevels SubscriptionAccess { get; set; }
    }
}
