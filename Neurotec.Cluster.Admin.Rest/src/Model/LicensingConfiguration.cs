using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Where the licensing server is.
    /// </summary>
    [DataContract]
    public class LicensingConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingConfiguration" /> class.
        /// </summary>
        public LicensingConfiguration(string ServerAddress = null, int? ServerPort = null)
        {
            this.ServerAddress = ServerAddress;
            this.ServerPort = ServerPort;
        }

        [DataMember(Name="serverAddress", EmitDefaultValue=false)]
        public string ServerAddress { get; set; }

        [DataMember(Name="serverPort", EmitDefaultValue=false)]
        public int? ServerPort { get; set; }
    }
}
