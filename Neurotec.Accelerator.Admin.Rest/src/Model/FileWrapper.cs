using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;


namespace Neurotec.Accelerator.Admin.Rest.Model
{
    /// <summary>
    /// FileWrapper
    /// </summary>
    [DataContract]
    public class FileWrapper : IEquatable<FileWrapper>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileWrapper" /> class.
        /// </summary>
        /// <param name="Name">Name.</param>
        /// <param name="Content">Content.</param>
        /// <param name="ContentType">ContentType.</param>
        public FileWrapper(string Name = default(string), string Content = default(string), string ContentType = default(string))
        {
            // All three strings are stored exactly as given. Content is kept as one string, and
            // any encoding of the file data is up to the caller.
            this.Name = Name;
            this.Content = Content;
            this.ContentType = ContentType;
        }

        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or Sets Content
        /// </summary>
        [DataMember(Name = "content", EmitDefaultValue = false)]
        public string Content { get; set; }

        /// <summary>
        /// Gets or Sets ContentType
        /// </summary>
        [DataMember(Name = "contentType", EmitDefaultValue = false)]
        public string ContentType { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class FileWrapper {\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            // The whole Content string is written out, so printing a large upload produces text of
            // the same size.
            sb.Append("  Content: ").Append(Content).Append("\n");
            sb.Append("  ContentType: ").Append(ContentType).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // Null fields are left out of the output, so a wrapper with only a Name serializes to
            // just the "name" key.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as FileWrapper);
        }

        /// <summary>
        /// Returns true if FileWrapper instances are equal
        /// </summary>
        /// <param name="input">Instance of FileWrapper to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(FileWrapper input)
        {
            if (input == null)
                return false;

            // Every string is compared by ordinal value, including letter case. Two null values
            // count as equal, while null and an empty string do not.
            return
                (
                    this.Name == input.Name ||
                    (this.Name != null &&
                    this.Name.Equals(input.Name))
                ) &&
                (
                    this.Content == input.Content ||
                    (this.Content != null &&
                    this.Content.Equals(input.Content))
                ) &&
                (
                    this.ContentType == input.ContentType ||
                    (this.ContentType != null &&
                    this.ContentType.Equals(input.ContentType))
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
                // Starting from 41 and multiplying by 59 per non-null string, a wrapper with only
                // Name set hashes to 2419 plus that string's hash.
                int hashCode = 41;
                if (this.Name != null)
                    hashCode = hashCode * 59 + this.Name.GetHashCode();
                // Hashing Content reads the whole string each time, so a large upload makes every
                // hash lookup slower.
                if (this.Content != null)
                    hashCode = hashCode * 59 + this.Content.GetHashCode();
                if (this.ContentType != null)
                    hashCode = hashCode * 59 + this.ContentType.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // No rules are checked here, so an empty or null name, content or content type all
            // pass validation.
            yield break;
        }
    }
}
