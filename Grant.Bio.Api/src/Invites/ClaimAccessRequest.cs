/*
 * Request carrying the required claim code used to claim an invite.
 */
using System.ComponentModel.DataAnnotations;

namespace Grant.Bio.Api.Invites {
    public class ClaimAccessRequest {
        [Required]
        public string ClaimCode { get; set; }
    }
}
