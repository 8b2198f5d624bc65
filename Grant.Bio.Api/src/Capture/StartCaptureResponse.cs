/*
 * Returns the capture's alias and a flag telling whether fingerprints are present.
 */
namespace Grant.Bio.Api.Capture {
    public class StartCaptureResponse {
        public string   Alias           { get; set; }
        public bool     HasFingerprints { get; set; }
    }
}
