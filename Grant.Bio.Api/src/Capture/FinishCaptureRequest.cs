/*
 * Carries the fingerprint images and the template that complete a capture. Both are required, and
 * each image must name a finger and carry content.
 */
using Lacuna.DataAnnotations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Grant.Bio.Api.Capture {
    public class FinishCaptureRequest {
        [Required]
        public List<FingerprintImage>   Images   { get; set; }

        [Required]
        public byte[]         Template           { get; set; }
    }

    public class FingerprintImage {
        [RequiredNonDefault]
        public Fingers Finger  { get; set; }

        [Required]
        public byte[]  Content { get; set; }
    }
}
