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
    /// VpnBundleRequest
    /// </summary>
    [DataContract]
    public class VpnBundleRequest :  IEquatable<VpnBundleRequest>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnBundleRequest" /> class.
        /// </summary>
        /// <param name="Name">Name.</param>
        public VpnBundleRequest(string Name = null)
        {
            // A null name is kept as is and omitted from the serialized request because
            // EmitDefaultValue is false.
            this.Name = Name;
        }
        
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [DataMember(Name="name", EmitDefaultValue=false)]
        public string Name { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class VpnBundleRequest {\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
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
            return this.Equals(obj as VpnBundleRequest);
        }

        /// <summary>
        /// Returns true if VpnBundleRequest instances are equal
        /// </summary>
        /// <param name="other">Instance of VpnBundleRequest to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(VpnBundleRequest other)
        {
            if (other == null)
                return false;

            // String comparison here is ordinal and case-sensitive, so names differing only in
            // letter case are treated as different requests.
            return 
                (
                    this.Name == other.Name ||
                    this.Name != null &&
                    this.Name.Equals(other.Name)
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
                // A null name leaves the hash at its seed of 41, the same as a request built with
                // no arguments.
                if (this.Name != null)
                    hash = hash * 59 + this.Name.GetHashCode();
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
