using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Settings of the local node: the server it joins and its thread count.
    /// </summary>
    [DataContract]
    public class NodeConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeConfiguration" /> class.
        /// </summary>
        public NodeConfiguration(string ServerAddress = null, int? ServerPort = null, int? ThreadCount = null)
        {
            this.ServerAddress = ServerAddress;
            this.ServerPort = ServerPort;
            this.ThreadCount = ThreadCount;
        }

        [DataMember(Name="serverAddress", EmitDefaultValue=false)]
        public string ServerAddress { get; set; }

        [DataMember(Name="serverPort", EmitDefaultValue=false)]
        public int? ServerPort { get; set; }

        [DataMember(Name="threadCount", EmitDefaultValue=false)]
        public int? ThreadCount { get; set; }
    }
}
