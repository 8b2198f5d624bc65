/*
 * Holds a version number and image links, each pairing a finger with the URL of its image.
 */
using System;
using System.Collections.Generic;

namespace Grant.Bio.Api.BioData {
    public class ImageLinksResponse {
        public int             Version { get; set; }
        public List<ImageLink> Links   { get; set; }
    }

    public class ImageLink {
        public Fingers  Finger { get; set; }
        public string   Url    { get; set; }
    }
}
