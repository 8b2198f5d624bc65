/*
 * Returns an entity's type and id together with its display name.
 */
using System;

namespace Grant.Bio.Api.Entities {
    public class LookupResponseItem {
        public EntityTypes Type { get; set; }
        public Guid        Id   { get; set; }
        public string      Name { get; set; }
    }
}
