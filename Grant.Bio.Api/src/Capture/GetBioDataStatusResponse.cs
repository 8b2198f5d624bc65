/*
 * Reports capture state through three flags and lists matches, each a subject id with an integer
 * score.
 */
using System;
using System.Collections.Generic;

namespace Grant.Bio.Api.Capture {
    public class GetBioDataStatusResponse {
        public bool         IsCaptured { get; set; }
        public bool         IsConfirmed { get; set; }
        public bool         IsMatched { get; set; }
        public List<Match>  Matches { get; set; }
    }

    public class Match {
        public Guid SubjectId { get; set; }
        public int Score { get; set; }
    }
}
