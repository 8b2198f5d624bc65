using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Status of the licensing server.
    /// </summary>
    [DataContract]
    public class LicensingStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensingStatus" /> class.
        /// </summary>
        public LicensingStatus(bool? Activated = null, string Message = null)
        {
            this.Activated = Activated;
            this.Message = Message;
        }

        [DataMember(Name="activated", EmitDefaultValue=false)]
        public bool? Activated { get; set; }

        [DataMember(Name="message", EmitDefaultValue=false)]
        public string Message { get; set; }
    }
}
