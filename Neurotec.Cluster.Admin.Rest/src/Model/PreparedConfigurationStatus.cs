using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Whether a prepared configuration waits, and its file name.
    /// </summary>
    [DataContract]
    public class PreparedConfigurationStatus
    {
        /// <summary>
        /// Defines Status
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StatusEnum
        {
            [EnumMember(Value = "NONE")]
            NONE = 1,
            [EnumMember(Value = "PREPARED")]
            PREPARED = 2
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PreparedConfigurationStatus" /> class.
        /// </summary>
        public PreparedConfigurationStatus(StatusEnum? Status = null, string FileName = null)
        {
            this.Status = Status;
            this.FileName = FileName;
        }

        [DataMember(Name="status", EmitDefaultValue=false)]
        public StatusEnum? Status { get; set; }

        [DataMember(Name="fileName", EmitDefaultValue=false)]
        public string FileName { get; set; }
    }
}
