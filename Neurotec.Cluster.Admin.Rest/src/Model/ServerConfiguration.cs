using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Settings of the cluster server process.
    /// </summary>
    [DataContract]
    public class ServerConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConfiguration" /> class.
        /// </summary>
        public ServerConfiguration(int? ClientPort = null, int? AdminPort = null, int? MaxTaskCount = null)
        {
            this.ClientPort = ClientPort;
            this.AdminPort = AdminPort;
            this.MaxTaskCount = MaxTaskCount;
        }

        [DataMember(Name="clientPort", EmitDefaultValue=false)]
        public int? ClientPort { get; set; }

        [DataMember(Name="adminPort", EmitDefaultValue=false)]
        public int? AdminPort { get; set; }

        [DataMember(Name="maxTaskCount", EmitDefaultValue=false)]
        public int? MaxTaskCount { get; set; }
    }
}
