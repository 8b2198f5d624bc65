using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Whether replication runs, from which source and to which addresses.
    /// </summary>
    [DataContract]
    public class ReplicationStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationStatus" /> class.
        /// </summary>
        public ReplicationStatus(bool? Running = null, string SourceAddress = null, List<string> Addresses = null)
        {
            this.Running = Running;
            this.SourceAddress = SourceAddress;
            this.Addresses = Addresses;
        }

        [DataMember(Name="running", EmitDefaultValue=false)]
        public bool? Running { get; set; }

        [DataMember(Name="sourceAddress", EmitDefaultValue=false)]
        public string SourceAddress { get; set; }

        [DataMember(Name="addresses", EmitDefaultValue=false)]
        public List<string> Addresses { get; set; }
    }
}
