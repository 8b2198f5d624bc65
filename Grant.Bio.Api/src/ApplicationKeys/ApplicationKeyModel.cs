/*
 * Describes an application key's metadata: its id, owning application, description and expiry
 * instant; the key string itself travels separately in the create response.
 */
using System;

namespace Grant.Bio.Api.ApplicationKeys {
    public class ApplicationKeyModel {
        public Guid           Id            { get; set; }
        public Guid           ApplicationId { get; set; }
        public string         Description   { get; set; }
        public DateTimeOffset ExpiresOn     { get; set; }
    }
}
