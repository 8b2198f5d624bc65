using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// SNMP settings.
    /// </summary>
    [DataContract]
    public class SnmpConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SnmpConfiguration" /> class.
        /// </summary>
        public SnmpConfiguration(bool? Enabled = null, string Community = null, int? Port = null)
        {
            this.Enabled = Enabled;
            this.Community = Community;
            this.Port = Port;
        }

        /// <summary>
        /// EmitDefaultValue=false leaves a null property out of the serialized data instead of
        /// writing it as null, so unset settings are simply absent.
        /// </summary>
        [DataMember(Name="enabled", EmitDefaultValue=false)]
        public bool? Enabled { get; set; }

        [DataMember(Name="community", EmitDefaultValue=false)]
        public string Community { get; set; }

        [DataMember(Name="port", EmitDefaultValue=false)]
        public int? Port { get; set; }
    }
}
