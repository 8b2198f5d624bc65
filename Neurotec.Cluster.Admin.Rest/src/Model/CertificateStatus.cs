using System;
using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Whether a certificate (the VPN certificate authority) was generated, and when it expires.
    /// </summary>
    [DataContract]
    public class CertificateStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateStatus" /> class.
        /// </summary>
        public CertificateStatus(bool? Generated = null, DateTime? ExpiresAt = null)
        {
            this.Generated = Generated;
            this.ExpiresAt = ExpiresAt;
        }

        [DataMember(Name="generated", EmitDefaultValue=false)]
        public bool? Generated { get; set; }

        [DataMember(Name="expiresAt", EmitDefaultValue=false)]
        public DateTime? ExpiresAt { get; set; }
    }
}
