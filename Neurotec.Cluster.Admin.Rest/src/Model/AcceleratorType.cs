using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// The type of matching accelerator.
    /// </summary>
    [DataContract]
    public class AcceleratorType
    {
        /// <summary>
        /// Defines Type
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum TypeEnum
        {
            [EnumMember(Value = "CPU")]
            CPU = 1,
            [EnumMember(Value = "CUDA")]
            CUDA = 2,
            [EnumMember(Value = "OPENCL")]
            OPENCL = 3
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcceleratorType" /> class.
        /// </summary>
        public AcceleratorType(TypeEnum? Type = null)
        {
            this.Type = Type;
        }

        [DataMember(Name="acceleratorType", EmitDefaultValue=false)]
        public TypeEnum? Type { get; set; }
    }
}
