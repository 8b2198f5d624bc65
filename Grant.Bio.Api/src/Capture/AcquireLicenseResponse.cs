/*
 * Returns a license's name and its raw content bytes.
 */
namespace Grant.Bio.Api.Capture {
    public class AcquireLicenseResponse {
        public string   LicenseName       { get; set; }
        public byte[]   LicenseContents   { get; set; }
    }
}
