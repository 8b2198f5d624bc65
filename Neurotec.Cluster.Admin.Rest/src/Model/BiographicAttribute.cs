using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// Data model for a named attribute whose value type is INT or STRING. It compares by value and
    /// serializes through the DataMember names below.
    /// </summary>
    [DataContract]
    public class BiographicAttribute :  IEquatable<BiographicAttribute>, IValidatableObject
    {
        /// <summary>
        /// Gets or Sets Type
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum TypeEnum
        {

            /// <summary>
            /// Enum INT for value: INT
            /// </summary>
            [EnumMember(Value = "INT")]
            INT = 1,

            /// <summary>
            /// Enum STRING for value: STRING
            /// </summary>
            [EnumMember(Value = "STRING")]
            STRING = 2        }
        /// <summary>
        /// Gets or Sets Type
        /// </summary>
        [DataMember(Name="type", EmitDefaultValue=false)]
        public TypeEnum? Type { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="BiographicAttribute" /> class.
        /// </summary>
        /// <param name="name">name.</param>
        /// <param name="type">type.</param>
        public BiographicAttribute(string Name = default(string), TypeEnum? Type = default(TypeEnum?))
        {
            // Both arguments default to null, so a parameterless call gives an object whose fields
            // are all omitted from JSON, because EmitDefaultValue is false.
            this.Name = Name;
            this.Type = Type;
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
            var sb = new StringBuilder();
            sb.Append("class BiographicAttribute {\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            // A null Type appends nothing, which leaves "Type: " followed by a blank value.
            // Otherwise this prints the enum member name, not its EnumMember text.
            sb.Append("  Type: ").Append(Type).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // StringEnumConverter writes Type as its EnumMember text, such as "STRING". Null
            // properties are left out rather than written as null.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as BiographicAttribute);
        }

        /// <summary>
        /// Returns true if BiographicAttribute instances are equal
        /// </summary>
        /// <param name="other">Instance of BiographicAttribute to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(BiographicAttribute other)
        {
            if (other == null)
                return false;

            // Each clause is true when both sides are null or both hold equal values. Two
            // instances with Name null and Type null are therefore equal.
            return 
                (
                    this.Name == other.Name ||
                    this.Name != null &&
                    this.Name.Equals(other.Name)
                ) && 
                (
                    this.Type == other.Type ||
                    this.Type != null &&
                    this.Type.Equals(other.Type)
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
                // Null fields add nothing to the hash, so equal instances always get equal hashes.
                // For example, Name and Type both null gives 41.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                if (this.Name != null)
                    hash = hash * 59 + this.Name.GetHashCode();
    
                // This must stay after Name, because the factor 59 makes the result depend on
                // field order.
                if (this.Type != null)
                    hash = hash * 59 + this.Type.GetHashCode();

                return hash;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No constraints are declared, so validation never reports an error.
            yield break;
        }
    }
}
