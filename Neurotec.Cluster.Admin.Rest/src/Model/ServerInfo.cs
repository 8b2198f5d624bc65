using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// State of the cluster server process and how many nodes it has.
    /// </summary>
    [DataContract]
    public class ServerInfo
    {
        /// <summary>
        /// Defines Status
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StatusEnum
        {
            [EnumMember(Value = "PREPARING")]
            PREPARING = 1,
            [EnumMember(Value = "READY")]
            READY = 2,
            [EnumMember(Value = "ERROR")]
            ERROR = 3,
            [EnumMember(Value = "STOPPED")]
            STOPPED = 4
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerInfo" /> class.
        /// </summary>
        public ServerInfo(StatusEnum? Status = null, int? NodeCount = null)
        {
            this.Status = Status;
            this.NodeCount = NodeCount;
        }

        [DataMember(Name="status", EmitDefaultValue=false)]
        public StatusEnum? Status { get; set; }

        [DataMember(Name="nodeCount", EmitDefaultValue=false)]
        public int? NodeCount { get; set; }
    }
}
