/*
 * Subscription input with a required name.
 */
using System.ComponentModel.DataAnnotations;

namespace Grant.Bio.Api.Subscriptions {
    public class SubscriptionData {
        [Required]
        public string Name { get; set; }
    }
}
