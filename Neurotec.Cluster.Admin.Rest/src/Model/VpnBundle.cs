using System;
using System.Linq;
using System.IO;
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
    /// VpnBundle
    /// </summary>
    [DataContract]
    public class VpnBundle :  IEquatable<VpnBundle>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnBundle" /> class.
        /// </summary>
        /// <param name="File">File.</param>
        public VpnBundle(FileWrapper File = null)
        {
            // The wrapper is held by reference and not copied, so changes to the passed
            // FileWrapper show through this bundle.
            this.File = File;
        }
        
        /// <summary>
        /// Gets or Sets File
        /// </summary>
        [DataMember(Name="file", EmitDefaultValue=false)]
        public FileWrapper File { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class VpnBundle {\n");
            // This relies on FileWrapper's own ToString; a null file prints as an empty value
            // after the label.
            sb.Append("  File: ").Append(File).Append("\n");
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
            return this.Equals(obj as VpnBundle);
        }

        /// <summary>
        /// Returns true if VpnBundle instances are equal
        /// </summary>
        /// <param name="other">Instance of VpnBundle to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(VpnBundle other)
        {
            if (other == null)
                return false;

            // Equality is delegated to FileWrapper.Equals, so two bundles match only as far as
            // that type defines equality; with no override it falls back to reference identity.
            return 
                (
                    this.File == other.File ||
                    this.File != null &&
                    this.File.Equals(other.File)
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
                // The file's hash must agree with its Equals for this hash to stay consistent with
                // bundle equality.
                if (this.File != null)
                    hash = hash * 59 + this.File.GetHashCode();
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
