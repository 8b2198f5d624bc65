/*
 * Request to create biometric data under an alias, tied to a billing id.
 */
using System;

namespace Grant.Bio.Api.Capture {
    public class BioDataCreateRequest {
        public string Alias         { get; set; }
        public Guid   BillingId     { get; set; }
    }
}
