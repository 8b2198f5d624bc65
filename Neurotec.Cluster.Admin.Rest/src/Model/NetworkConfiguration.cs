using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Network settings of the matching node.
    /// </summary>
    [DataContract]
    public class NetworkConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkConfiguration" /> class.
        /// </summary>
        public NetworkConfiguration(bool? Dhcp = null, string IpAddress = null, string Netmask = null, string Gateway = null)
        {
            this.Dhcp = Dhcp;
            this.IpAddress = IpAddress;
            this.Netmask = Netmask;
            this.Gateway = Gateway;
        }

        [DataMember(Name="dhcp", EmitDefaultValue=false)]
        public bool? Dhcp { get; set; }

        [DataMember(Name="ipAddress", EmitDefaultValue=false)]
        public string IpAddress { get; set; }

        [DataMember(Name="netmask", EmitDefaultValue=false)]
        public string Netmask { get; set; }

        [DataMember(Name="gateway", EmitDefaultValue=false)]
        public string Gateway { get; set; }
    }
}
