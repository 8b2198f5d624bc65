using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Replication to other clusters.
    /// </summary>
    [DataContract]
    public class ReplicationConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationConfiguration" /> class.
        /// </summary>
        public ReplicationConfiguration(bool? Enabled = null, List<string> Addresses = null)
        {
            this.Enabled = Enabled;
            this.Addresses = Addresses;
        }

        [DataMember(Name="enabled", EmitDefaultValue=false)]
        public bool? Enabled { get; set; }

        [DataMember(Name="addresses", EmitDefaultValue=false)]
        public List<string> Addresses { get; set; }
    }
}
