using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// The cluster that this one replicates from.
    /// </summary>
    [DataContract]
    public class ReplicationSourceConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReplicationSourceConfiguration" /> class.
        /// </summary>
        public ReplicationSourceConfiguration(string Address = null, int? Port = null)
        {
            this.Address = Address;
            this.Port = Port;
        }

        [DataMember(Name="address", EmitDefaultValue=false)]
        public string Address { get; set; }

        [DataMember(Name="port", EmitDefaultValue=false)]
        public int? Port { get; set; }
    }
}
