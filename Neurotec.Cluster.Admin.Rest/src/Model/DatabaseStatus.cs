using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// State of the template database and the number of partitions it is split into.
    /// </summary>
    [DataContract]
    public class DatabaseStatus
    {
        /// <summary>
        /// Defines Status
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StatusEnum
        {
            [EnumMember(Value = "EMPTY")]
            EMPTY = 1,
            [EnumMember(Value = "READY")]
            READY = 2
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseStatus" /> class.
        /// </summary>
        public DatabaseStatus(StatusEnum? Status = null, int? PartitionCount = null)
        {
            this.Status = Status;
            this.PartitionCount = PartitionCount;
        }

        [DataMember(Name="status", EmitDefaultValue=false)]
        public StatusEnum? Status { get; set; }

        [DataMember(Name="partitionCount", EmitDefaultValue=false)]
        public int? PartitionCount { get; set; }
    }
}
