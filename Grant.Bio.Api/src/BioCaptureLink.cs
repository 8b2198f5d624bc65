/*
 * Writes and reads capture links that pack a service endpoint, a biometric data id and an access
 * ticket into a grantbio URL. Encode puts the endpoint host in the authority, its scheme as the
 * first path segment, then version 1, the id and the ticket. Parse reverses this by rebuilding the
 * endpoint, checking the version and handing the remaining segments to the version 1 reader.
 * TryParse turns Parse's format errors into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grant.Bio.Api {
    public class BioCaptureLink {
        public const string ProtocolName = "grantbio";

        public Uri    Endpoint     { get; set; }
        public Guid   BioDataId    { get; set; }
        public string AccessTicket { get; set; }

        public static BioCaptureLink Parse(string link) {
            Uri uri;
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri)) {
                throw new FormatException("The biometric capture link is not in the expected format");
            }

            List<string> segments = new List<string>();
            // Index zero is the root "/" segment, so it is skipped; trailing slashes are trimmed,
            // so "https/" becomes "https".
            for (int i = 1; i < uri.Segments.Count(); i++) {
                string segment = uri.Segments[i];
                segments.Add(segment.EndsWith("/") ? segment.Substring(0, segment.Length - 1) : segment);
            }

            if (segments.Count < 3) {
                throw new FormatException(string.Format("Bad URL segment count: {0} (expected at least 3)", segments.Count));
            }

            string scheme    = segments[0];
            string version   = segments[1];
            var    arguments = segments.Skip(2).ToList();

            var endpoint = new Uri(string.Format("{0}://{1}", scheme, uri.Authority));

            int versionNumber;
            // Rejects non-numeric text as well as zero or negative numbers before checking for a
            // supported version.
            if (!int.TryParse(version, out versionNumber) || versionNumber < 1) {
                throw new FormatException("Bad biometric capture link version: " + version);
            }

            if (versionNumber == 1) return parseV1(endpoint, arguments);

            throw new FormatException(string.Format("Biometric capture link version not supported: {0}", versionNumber));
        }

        /// <summary>
        /// Expects exactly the id and the ticket; a ticket containing "/" splits into extra
        /// segments and fails the count check.
        /// </summary>
        private static BioCaptureLink parseV1(Uri endpoint, List<string> arguments) {
            // Let's verify the number of arguments
            if (arguments.Count != 2) {
                throw new FormatException(string.Format("Bad argument count: {0} (expected 2)", arguments.Count));
            }

            // Attempt to parse order ID
            Guid bioDataId;
            if (!Guid.TryParse(arguments[0], out bioDataId)) {
                throw new FormatException("The order ID is not in the expected format");
            }

            // Return the link object
            return new BioCaptureLink {
                Endpoint     = endpoint,
                BioDataId    = bioDataId,
                AccessTicket = arguments[1],
            };
        }

        public static bool TryParse(string link, out BioCaptureLink parsedLink) {
            try {
                parsedLink = Parse(link);
                return true;
            } catch (FormatException) {
                parsedLink = null;
                return false;
            }
        }

        public string Encode() {
            // Example: grantbio://example.com/https/1/5c8afde3-76a3-40e2-97b4-0b3b568fd127/<access-ticket>
            return string.Format("{0}://{1}/{2}/{3}/{4}/{5}", ProtocolName, Endpoint.Authority, Endpoint.Scheme, 1, BioDataId, AccessTicket);
        }
    }
}
