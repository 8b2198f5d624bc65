using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Settings of a secondary (standby) server.
    /// </summary>
    [DataContract]
    public class SecondaryServerConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondaryServerConfiguration" /> class.
        /// </summary>
        public SecondaryServerConfiguration(bool? Enabled = null, string PrimaryServerAddress = null)
        {
            this.Enabled = Enabled;
            this.PrimaryServerAddress = PrimaryServerAddress;
        }

        [DataMember(Name="enabled", EmitDefaultValue=false)]
        public bool? Enabled { get; set; }

        [DataMember(Name="primaryServerAddress", EmitDefaultValue=false)]
        public string PrimaryServerAddress { get; set; }
    }
}
