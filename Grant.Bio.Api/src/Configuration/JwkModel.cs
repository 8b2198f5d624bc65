using System.Collections.Generic;

namespace Grant.Bio.Api.Configuration {
    /// <summary>
    /// A JSON Web Key using the standard JWK member names.
    /// </summary>
    public class JwkModel {
        public string Kty { get; set; }

        public string Use { get; set; }

        // Key identification
        public string Kid { get; set; }

        // X.509 certificate thumbprint
        public string X5t { get; set; }

        // Modulus for "RSA" public keys (Base64Url encoded)
        public string N { get; set; }

        // Exponent for "RSA" public keys (Base64Url encoded)
        public string E { get; set; }

        // Certificate for the corresponding public key (Base64 encoded)
        public IList<string> X5c { get; set; }
    }
}
