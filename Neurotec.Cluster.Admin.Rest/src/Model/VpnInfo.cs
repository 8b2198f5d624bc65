using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel.DataAnnotations;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// VpnInfo
    /// </summary>
    [DataContract]
    public class VpnInfo :  IEquatable<VpnInfo>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnInfo" /> class.
        /// </summary>
        /// <param name="Running">Running (default to false).</param>
        /// <param name="IpAddress">IpAddress.</param>
        public VpnInfo(bool? Running = false, string IpAddress = null)
        {
            // use default value if no "Running" provided
            if (Running == null)
            {
                // A null Running is replaced by false, so a constructed VpnInfo always starts with
                // a value; the property can still be set to null afterwards.
                this.Running = false;
            }
            else
            {
                // Running is kept nullable; a later null assignment or deserialization with the
                // field absent leaves it null, and EmitDefaultValue drops it from JSON.
                this.Running = Running;
            }
            this.IpAddress = IpAddress;
        }
        
        /// <summary>
        /// Gets or Sets Running
        /// </summary>
        [DataMember(Name="running", EmitDefaultValue=false)]
        public bool? Running { get; set; }
        /// <summary>
        /// Gets or Sets IpAddress
        /// </summary>
        [DataMember(Name="ipAddress", EmitDefaultValue=false)]
        public string IpAddress { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class VpnInfo {\n");
            // A false Running prints as False, while null prints nothing after the label.
            sb.Append("  Running: ").Append(Running).Append("\n");
            sb.Append("  IpAddress: ").Append(IpAddress).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as VpnInfo);
        }

        /// <summary>
        /// Returns true if VpnInfo instances are equal
        /// </summary>
        /// <param name="other">Instance of VpnInfo to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(VpnInfo other)
        {
            if (other == null)
                return false;

            // A null Running is not equal to false, so an object with Running unset differs from
            // one built through this constructor.
            return 
                (
                    this.Running == other.Running ||
                    this.Running != null &&
						this.Running.Equals(other.Running)
                ) && 
                (
                    this.IpAddress == other.IpAddress ||
                    this.IpAddress != null &&
                    this.IpAddress.Equals(other.IpAddress)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hash = 41;
                // Because the constructor sets Running, default instances fold false into the hash
                // rather than keeping the bare seed.
                if (this.Running != null)
                    hash = hash * 59 + this.Running.GetHashCode();
                if (this.IpAddress != null)
                    hash = hash * 59 + this.IpAddress.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }

}
