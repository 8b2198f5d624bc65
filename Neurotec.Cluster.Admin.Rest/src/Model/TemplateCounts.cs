/*
 * Holds eight optional integer counters and limits for accelerated fingers, irises and faces, plus
 * accelerated records and subjects, as a data-contract object that can be printed as text or as
 * indented JSON and compared by value. Every field is a nullable int, and null means the value was
 * not supplied. A null field is left out of the JSON, printed as an empty slot by ToString,
 * skipped by GetHashCode and matched only by another null in Equals. Equals and GetHashCode read
 * the same eight fields, so they must be edited together to stay consistent.
 */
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
    /// TemplateCounts
    /// </summary>
    [DataContract]
    public class TemplateCounts :  IEquatable<TemplateCounts>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateCounts" /> class.
        /// </summary>
        /// <param name="AcceleratedFingersCount">AcceleratedFingersCount.</param>
        /// <param name="AcceleratedFingersLimit">AcceleratedFingersLimit.</param>
        /// <param name="AcceleratedIrisesCount">AcceleratedIrisesCount.</param>
        /// <param name="AcceleratedIrisesLimit">AcceleratedIrisesLimit.</param>
        /// <param name="AcceleratedFacesCount">AcceleratedFacesCount.</param>
        /// <param name="AcceleratedFacesLimit">AcceleratedFacesLimit.</param>
        /// <param name="AcceleratedRecords">AcceleratedRecords.</param>
        /// <param name="SubjectCount">SubjectCount.</param>
        public TemplateCounts(int? AcceleratedFingersCount = null, int? AcceleratedFingersLimit = null, int? AcceleratedIrisesCount = null, int? AcceleratedIrisesLimit = null, int? AcceleratedFacesCount = null, int? AcceleratedFacesLimit = null, int? AcceleratedRecords = null, int? SubjectCount = null)
        {
            // Each argument is stored as given, with no range or null check, so a negative count
            // or a count above its limit is kept. Every argument defaults to null, so new
            // TemplateCounts() leaves all eight fields unset.
            this.AcceleratedFingersCount = AcceleratedFingersCount;
            this.AcceleratedFingersLimit = AcceleratedFingersLimit;
            this.AcceleratedIrisesCount = AcceleratedIrisesCount;
            this.AcceleratedIrisesLimit = AcceleratedIrisesLimit;
            this.AcceleratedFacesCount = AcceleratedFacesCount;
            this.AcceleratedFacesLimit = AcceleratedFacesLimit;
            this.AcceleratedRecords = AcceleratedRecords;
            this.SubjectCount = SubjectCount;
        }
        
        /// <summary>
        /// Gets or Sets AcceleratedFingersCount
        /// </summary>
        [DataMember(Name="acceleratedFingersCount", EmitDefaultValue=false)]
        public int? AcceleratedFingersCount { get; set; }
        /// <summary>
        /// Gets or Sets AcceleratedFingersLimit
        /// </summary>
        [DataMember(Name="acceleratedFingersLimit", EmitDefaultValue=false)]
        public int? AcceleratedFingersLimit { get; set; }
        /// <summary>
        /// Gets or Sets AcceleratedIrisesCount
        /// </summary>
        [DataMember(Name="acceleratedIrisesCount", EmitDefaultValue=false)]
        public int? AcceleratedIrisesCount { get; set; }
        /// <summary>
        /// Gets or Sets AcceleratedIrisesLimit
        /// </summary>
        [DataMember(Name="acceleratedIrisesLimit", EmitDefaultValue=false)]
        public int? AcceleratedIrisesLimit { get; set; }
        /// <summary>
        /// Gets or Sets AcceleratedFacesCount
        /// </summary>
        [DataMember(Name="acceleratedFacesCount", EmitDefaultValue=false)]
        public int? AcceleratedFacesCount { get; set; }
        /// <summary>
        /// Gets or Sets AcceleratedFacesLimit
        /// </summary>
        [DataMember(Name="acceleratedFacesLimit", EmitDefaultValue=false)]
        public int? AcceleratedFacesLimit { get; set; }
        /// <summary>
        /// Gets or Sets AcceleratedRecords
        /// </summary>
        [DataMember(Name="acceleratedRecords", EmitDefaultValue=false)]
        public int? AcceleratedRecords { get; set; }
        /// <summary>
        /// Gets or Sets SubjectCount
        /// </summary>
        [DataMember(Name="subjectCount", EmitDefaultValue=false)]
        public int? SubjectCount { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // An int? goes through StringBuilder.Append(object). A null value boxes to a null
            // reference and appends nothing, so an unset field prints as "SubjectCount: " with
            // nothing after it, while 0 prints as 0.
            StringBuilder sb = new StringBuilder();
            sb.Append("class TemplateCounts {\n");
            sb.Append("  AcceleratedFingersCount: ").Append(AcceleratedFingersCount).Append("\n");
            sb.Append("  AcceleratedFingersLimit: ").Append(AcceleratedFingersLimit).Append("\n");
            sb.Append("  AcceleratedIrisesCount: ").Append(AcceleratedIrisesCount).Append("\n");
            sb.Append("  AcceleratedIrisesLimit: ").Append(AcceleratedIrisesLimit).Append("\n");
            sb.Append("  AcceleratedFacesCount: ").Append(AcceleratedFacesCount).Append("\n");
            sb.Append("  AcceleratedFacesLimit: ").Append(AcceleratedFacesLimit).Append("\n");
            sb.Append("  AcceleratedRecords: ").Append(AcceleratedRecords).Append("\n");
            sb.Append("  SubjectCount: ").Append(SubjectCount).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Serializes with Newtonsoft.Json under the DataMember names, such as
        /// acceleratedFingersCount. EmitDefaultValue=false drops a property only when it holds its
        /// type's default, which for int? is null. So unset fields are left out rather than written
        /// as null, while a zero is still written.
        /// </summary>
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
            // The as-cast turns null, or any object that is not a TemplateCounts, into null, which
            // the typed overload rejects. Comparing with a string or with null therefore returns
            // false instead of throwing.
            return this.Equals(obj as TemplateCounts);
        }

        /// <summary>
        /// Returns true if TemplateCounts instances are equal
        /// </summary>
        /// <param name="other">Instance of TemplateCounts to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(TemplateCounts other)
        {
            // There is no reference-equality shortcut, so comparing an instance with itself still
            // walks all eight fields before returning true.
            if (other == null)
                return false;

            // Each parenthesised clause matches one field. The lifted == on int? is true when both
            // sides are null or both hold the same number, and the second branch runs only when ==
            // was false. Example: this.SubjectCount = 3 and other.SubjectCount = null gives ==
            // false, then 3.Equals(null) is false, so the result is false. The && chain stops at
            // the first field that does not match.
            return 
                (
                    this.AcceleratedFingersCount == other.AcceleratedFingersCount ||
                    this.AcceleratedFingersCount != null &&
						this.AcceleratedFingersCount.Equals(other.AcceleratedFingersCount)
                ) && 
                (
                    this.AcceleratedFingersLimit == other.AcceleratedFingersLimit ||
                    this.AcceleratedFingersLimit != null &&
						this.AcceleratedFingersLimit.Equals(other.AcceleratedFingersLimit)
                ) && 
                (
                    this.AcceleratedIrisesCount == other.AcceleratedIrisesCount ||
                    this.AcceleratedIrisesCount != null &&
						this.AcceleratedIrisesCount.Equals(other.AcceleratedIrisesCount)
                ) && 
                (
                    this.AcceleratedIrisesLimit == other.AcceleratedIrisesLimit ||
                    this.AcceleratedIrisesLimit != null &&
						this.AcceleratedIrisesLimit.Equals(other.AcceleratedIrisesLimit)
                ) && 
                (
                    this.AcceleratedFacesCount == other.AcceleratedFacesCount ||
                    this.AcceleratedFacesCount != null &&
						this.AcceleratedFacesCount.Equals(other.AcceleratedFacesCount)
                ) && 
                (
                    this.AcceleratedFacesLimit == other.AcceleratedFacesLimit ||
                    this.AcceleratedFacesLimit != null &&
						this.AcceleratedFacesLimit.Equals(other.AcceleratedFacesLimit)
                ) && 
                (
                    this.AcceleratedRecords == other.AcceleratedRecords ||
                    this.AcceleratedRecords != null &&
						this.AcceleratedRecords.Equals(other.AcceleratedRecords)
                ) && 
                (
                    this.SubjectCount == other.SubjectCount ||
                    this.SubjectCount != null &&
						this.SubjectCount.Equals(other.SubjectCount)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Multiplying by 59 once per field can exceed the int range for large values.
            // unchecked keeps that a silent wrap even in a checked build, so this method never
            // throws OverflowException.
            unchecked // Overflow is fine, just wrap
            {
                // Starts at 41, then for each non-null field multiplies by 59 and adds that
                // field's hash, which for an int is the value itself. Example: with only
                // AcceleratedFingersCount = 5 set, the result is 41*59 + 5 = 2424. Adding
                // SubjectCount = 2 gives 2424*59 + 2 = 143018.
                int hash = 41;
                // Null fields are skipped rather than counted as zero. So FingersCount 5 with
                // FingersLimit unset hashes to 2424, the same as FingersCount unset with
                // FingersLimit 5. Equals still tells the two apart.
                if (this.AcceleratedFingersCount != null)
                    hash = hash * 59 + this.AcceleratedFingersCount.GetHashCode();
                if (this.AcceleratedFingersLimit != null)
                    hash = hash * 59 + this.AcceleratedFingersLimit.GetHashCode();
                if (this.AcceleratedIrisesCount != null)
                    hash = hash * 59 + this.AcceleratedIrisesCount.GetHashCode();
                if (this.AcceleratedIrisesLimit != null)
                    hash = hash * 59 + this.AcceleratedIrisesLimit.GetHashCode();
                if (this.AcceleratedFacesCount != null)
                    hash = hash * 59 + this.AcceleratedFacesCount.GetHashCode();
                if (this.AcceleratedFacesLimit != null)
                    hash = hash * 59 + this.AcceleratedFacesLimit.GetHashCode();
                if (this.AcceleratedRecords != null)
                    hash = hash * 59 + this.AcceleratedRecords.GetHashCode();
                if (this.SubjectCount != null)
                    hash = hash * 59 + this.SubjectCount.GetHashCode();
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
            // Yields no results, and no property carries a validation attribute, so validating
            // this object through IValidatableObject reports nothing. Any int passes, including
            // negative ones.
            yield break;
        }
    }

}
