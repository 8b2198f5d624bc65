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
    /// VpnMode
    /// </summary>
    [DataContract]
    public class VpnMode :  IEquatable<VpnMode>, IValidatableObject
    {

        /// <summary>
        /// Defines Mode
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum ModeEnum
        {
            
            /// <summary>
            /// Enum NONE for value: NONE
            /// </summary>
            [EnumMember(Value = "NONE")]
            NONE = 1,
            
            /// <summary>
            /// Enum MANUAL for value: MANUAL
            /// </summary>
            [EnumMember(Value = "MANUAL")]
            MANUAL = 2,
            
            /// <summary>
            /// Enum AUTOMATIC for value: AUTOMATIC
            /// </summary>
            [EnumMember(Value = "AUTOMATIC")]
            AUTOMATIC = 3
        }

        /// <summary>
        /// Gets or Sets Mode
        /// </summary>
        [DataMember(Name="mode", EmitDefaultValue=false)]
        public ModeEnum? Mode { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnMode" /> class.
        /// </summary>
        /// <param name="Mode">Mode.</param>
        public VpnMode(ModeEnum? Mode = null)
        {
            // Mode stays null when omitted, which is distinct from NONE; only the latter is
            // written to JSON, as the string "NONE".
            this.Mode = Mode;
        }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class VpnMode {\n");
            sb.Append("  Mode: ").Append(Mode).Append("\n");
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
            return this.Equals(obj as VpnMode);
        }

        /// <summary>
        /// Returns true if VpnMode instances are equal
        /// </summary>
        /// <param name="other">Instance of VpnMode to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(VpnMode other)
        {
            if (other == null)
                return false;

            // Null matches only null, so an unset mode and NONE compare unequal.
            return 
                (
                    this.Mode == other.Mode ||
                    this.Mode != null &&
                    this.Mode.Equals(other.Mode)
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
                // With Mode set to NONE the hash is 41 * 59 + 1 = 2420, assuming the enum hashes
                // as its underlying value; a null mode leaves 41.
                if (this.Mode != null)
                    hash = hash * 59 + this.Mode.GetHashCode();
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
            // Values outside 1 to 3 cast into ModeEnum are not rejected here.
            yield break;
        }
    }

}
