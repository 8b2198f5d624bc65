/*
 * License request listing hardware ids; AcquireNewLicense is nullable, so it can be left out.
 */
using System.Collections.Generic;

namespace Grant.Bio.Api.Capture {
    public class AcquireLicenseRequest {
        public bool?        AcquireNewLicense   { get; set; }
        public List<string> HardwareIds         { get; set; }
    }
}
