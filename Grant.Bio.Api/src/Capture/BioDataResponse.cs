/*
 * Returns a biometric data id together with a link string.
 */
using System;

namespace Grant.Bio.Api.Capture {
    public class BioDataResponse {
        public Guid Id { get; set; }
        public string Link { get; set; }
    }
}
