/*
 * Returns the new key string together with its metadata.
 */
namespace Grant.Bio.Api.ApplicationKeys {
    public class CreateApplicationKeyResponse {
        public string              Key     { get; set; }
        public ApplicationKeyModel Info    { get; set; }
    }
}
