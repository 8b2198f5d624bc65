using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// How a service starts; for CUSTOM only the custom file path is stored.
    /// </summary>
    [DataContract]
    public class AutoStart
    {
        /// <summary>
        /// Defines AutoStartType
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum AutoStartTypeEnum
        {
            [EnumMember(Value = "UNINITIALIZED")]
            UNINITIALIZED = 1,
            [EnumMember(Value = "MANUAL")]
            MANUAL = 2,
            [EnumMember(Value = "WINDOWS")]
            WINDOWS = 3,
            [EnumMember(Value = "CUSTOM")]
            CUSTOM = 4
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoStart" /> class.
        /// </summary>
        public AutoStart(AutoStartTypeEnum? AutoStartType = null, string CustomFilePath = null)
        {
            this.AutoStartType = AutoStartType;
            this.CustomFilePath = CustomFilePath;
        }

        [DataMember(Name="autoStartType", EmitDefaultValue=false)]
        public AutoStartTypeEnum? AutoStartType { get; set; }

        [DataMember(Name="customFilePath", EmitDefaultValue=false)]
        public string CustomFilePath { get; set; }
    }
}
