/*
 * OpenID Connect settings: authority, client id, API name, audience parameter name, switches for
 * issuer checking and strict discovery document validation, and inline keys as JwkModel entries.
 */
using System.Collections.Generic;

namespace Grant.Bio.Api.Configuration {
    public class ClientOidcConfig {
        public string             Authority                       { get; set; }
        public string             ClientId                        { get; set; }
        public string             ApiName                         { get; set; }
        public string             AudienceParamName               { get; set; }
        public bool               SkipIssuerCheck                 { get; set; }
        public bool               StrictDiscoveryDocumentValidation { get; set; }
        public List<JwkModel>     Jwks                            { get; set; }
    }
}
