using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// A matching node and its state.
    /// </summary>
    [DataContract]
    public class NodeInfo
    {
        /// <summary>
        /// Defines State
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StateEnum
        {
            [EnumMember(Value = "STARTING")]
            STARTING = 1,
            [EnumMember(Value = "READY")]
            READY = 2,
            [EnumMember(Value = "REMOVING")]
            REMOVING = 3,
            [EnumMember(Value = "SPARE")]
            SPARE = 4,
            [EnumMember(Value = "STOPPED")]
            STOPPED = 5
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeInfo" /> class.
        /// </summary>
        public NodeInfo(int? Id = null, StateEnum? State = null)
        {
            this.Id = Id;
            this.State = State;
        }

        [DataMember(Name="id", EmitDefaultValue=false)]
        public int? Id { get; set; }

        [DataMember(Name="state", EmitDefaultValue=false)]
        public StateEnum? State { get; set; }
    }
}
