/*
 * Holds ten nullable 64-bit values that come in pairs named Count and Limit, and maps them to and
 * from JSON through the DataContract and DataMember attributes, so each JSON key is the camelCase
 * name in its DataMember. Instances carry no state beyond these ten properties, and no method
 * needs to be called before another. Equals and GetHashCode work over the same ten values, which
 * lets instances act as keys in dictionaries and sets. ToString and ToJson only read the
 * properties. Validate never reports a problem.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Neurotec.Accelerator.Admin.Rest.Model
{
    /// <summary>
    /// Every property is marked EmitDefaultValue=false, and the default of long? is null, so
    /// serializers that honor this flag drop a member only when it is null; a count of 0 is still
    /// written.
    /// </summary>
    [DataContract]
    public class CapacityInfo :  IEquatable<CapacityInfo>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CapacityInfo" /> class.
        /// </summary>
        /// <param name="acceleratedFingersCount">acceleratedFingersCount.</param>
        /// <param name="acceleratedFingersLimit">acceleratedFingersLimit.</param>
        /// <param name="acceleratedIrisesCount">acceleratedIrisesCount.</param>
        /// <param name="acceleratedIrisesLimit">acceleratedIrisesLimit.</param>
        /// <param name="acceleratedFacesCount">acceleratedFacesCount.</param>
        /// <param name="acceleratedFacesLimit">acceleratedFacesLimit.</param>
        /// <param name="acceleratedPalmsCount">acceleratedPalmsCount.</param>
        /// <param name="acceleratedPalmsLimit">acceleratedPalmsLimit.</param>
        /// <param name="galleriesCount">galleriesCount.</param>
        /// <param name="galleriesLimit">galleriesLimit.</param>
        public CapacityInfo(long? AcceleratedFingersCount = default(long?), long? AcceleratedFingersLimit = default(long?), long? AcceleratedIrisesCount = default(long?), long? AcceleratedIrisesLimit = default(long?), long? AcceleratedFacesCount = default(long?), long? AcceleratedFacesLimit = default(long?), long? AcceleratedPalmsCount = default(long?), long? AcceleratedPalmsLimit = default(long?), long? GalleriesCount = default(long?), long? GalleriesLimit = default(long?))
        {
            // Each argument is copied into its property without any check. All parameters default
            // to null, so new CapacityInfo() gives an object with every value null. Negative
            // numbers, or a count larger than its matching limit, are accepted as they are.
            this.AcceleratedFingersCount = AcceleratedFingersCount;
            this.AcceleratedFingersLimit = AcceleratedFingersLimit;
            this.AcceleratedIrisesCount = AcceleratedIrisesCount;
            this.AcceleratedIrisesLimit = AcceleratedIrisesLimit;
            this.AcceleratedFacesCount = AcceleratedFacesCount;
            this.AcceleratedFacesLimit = AcceleratedFacesLimit;
            this.AcceleratedPalmsCount = AcceleratedPalmsCount;
            this.AcceleratedPalmsLimit = AcceleratedPalmsLimit;
            this.GalleriesCount = GalleriesCount;
            // Any property left null here stays absent from ToJson output, as described on the
            // class attribute.
            this.GalleriesLimit = GalleriesLimit;
        }
        
        /// <summary>
        /// Gets or Sets AcceleratedFingersCount
        /// </summary>
        [DataMember(Name="acceleratedFingersCount", EmitDefaultValue=false)]
        public long? AcceleratedFingersCount { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedFingersLimit
        /// </summary>
        [DataMember(Name="acceleratedFingersLimit", EmitDefaultValue=false)]
        public long? AcceleratedFingersLimit { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedIrisesCount
        /// </summary>
        [DataMember(Name="acceleratedIrisesCount", EmitDefaultValue=false)]
        public long? AcceleratedIrisesCount { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedIrisesLimit
        /// </summary>
        [DataMember(Name="acceleratedIrisesLimit", EmitDefaultValue=false)]
        public long? AcceleratedIrisesLimit { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedFacesCount
        /// </summary>
        [DataMember(Name="acceleratedFacesCount", EmitDefaultValue=false)]
        public long? AcceleratedFacesCount { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedFacesLimit
        /// </summary>
        [DataMember(Name="acceleratedFacesLimit", EmitDefaultValue=false)]
        public long? AcceleratedFacesLimit { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedPalmsCount
        /// </summary>
        [DataMember(Name="acceleratedPalmsCount", EmitDefaultValue=false)]
        public long? AcceleratedPalmsCount { get; set; }

        /// <summary>
        /// Gets or Sets AcceleratedPalmsLimit
        /// </summary>
        [DataMember(Name="acceleratedPalmsLimit", EmitDefaultValue=false)]
        public long? AcceleratedPalmsLimit { get; set; }

        /// <summary>
        /// Gets or Sets GalleriesCount
        /// </summary>
        [DataMember(Name="galleriesCount", EmitDefaultValue=false)]
        public long? GalleriesCount { get; set; }

        /// <summary>
        /// Gets or Sets GalleriesLimit
        /// </summary>
        [DataMember(Name="galleriesLimit", EmitDefaultValue=false)]
        public long? GalleriesLimit { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // A null nullable boxes to a null object, and StringBuilder.Append writes nothing for
            // it. An unset GalleriesCount therefore prints as "  GalleriesCount: " followed by the
            // newline, with no placeholder text.
            var sb = new StringBuilder();
            sb.Append("class CapacityInfo {\n");
            // Lines come out in the same fixed order as the constructor parameters, each indented
            // two spaces, which keeps the output stable when two objects are compared as text.
            sb.Append("  AcceleratedFingersCount: ").Append(AcceleratedFingersCount).Append("\n");
            sb.Append("  AcceleratedFingersLimit: ").Append(AcceleratedFingersLimit).Append("\n");
            sb.Append("  AcceleratedIrisesCount: ").Append(AcceleratedIrisesCount).Append("\n");
            sb.Append("  AcceleratedIrisesLimit: ").Append(AcceleratedIrisesLimit).Append("\n");
            sb.Append("  AcceleratedFacesCount: ").Append(AcceleratedFacesCount).Append("\n");
            sb.Append("  AcceleratedFacesLimit: ").Append(AcceleratedFacesLimit).Append("\n");
            sb.Append("  AcceleratedPalmsCount: ").Append(AcceleratedPalmsCount).Append("\n");
            sb.Append("  AcceleratedPalmsLimit: ").Append(AcceleratedPalmsLimit).Append("\n");
            sb.Append("  GalleriesCount: ").Append(GalleriesCount).Append("\n");
            sb.Append("  GalleriesLimit: ").Append(GalleriesLimit).Append("\n");
            // The closing brace line also ends with a newline, so several dumps joined together
            // stay one field per line.
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // Formatting.Indented adds line breaks and indentation. The key names come from the
            // DataMember attributes, for example "galleriesLimit", and not from the C# property
            // names.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            // The as cast returns null when obj is null or is not a CapacityInfo, and the typed
            // overload then returns false instead of throwing.
            return this.Equals(obj as CapacityInfo);
        }

        /// <summary>
        /// Returns true if CapacityInfo instances are equal
        /// </summary>
        /// <param name="other">Instance of CapacityInfo to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(CapacityInfo other)
        {
            // The class defines no == operator, so this test is a plain reference check for null.
            if (other == null)
                return false;

            // Every one of the ten pairs must match. The lifted == on long? is true when both
            // sides are null or both hold the same number. Two nulls therefore count as equal,
            // while null against 0 counts as unequal. Example: Count 5 against 5 matches, but 5
            // against null fails, and the chain of && stops at the first pair that differs.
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
                    this.AcceleratedPalmsCount == other.AcceleratedPalmsCount ||
                    this.AcceleratedPalmsCount != null &&
                    this.AcceleratedPalmsCount.Equals(other.AcceleratedPalmsCount)
                ) && 
                (
                    this.AcceleratedPalmsLimit == other.AcceleratedPalmsLimit ||
                    this.AcceleratedPalmsLimit != null &&
                    this.AcceleratedPalmsLimit.Equals(other.AcceleratedPalmsLimit)
                ) && 
                (
                    this.GalleriesCount == other.GalleriesCount ||
                    this.GalleriesCount != null &&
                    this.GalleriesCount.Equals(other.GalleriesCount)
                ) && 
                (
                    this.GalleriesLimit == other.GalleriesLimit ||
                    this.GalleriesLimit != null &&
                    this.GalleriesLimit.Equals(other.GalleriesLimit)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Multiplying by 59 over up to ten steps can exceed the int range. In an unchecked
            // block the value wraps around instead of raising an OverflowException, even when the
            // project is built with overflow checking.
            unchecked // Overflow is fine, just wrap
            {
                // Start from 41. For each non-null property, multiply the running hash by 59 and
                // add that value's hash. Example: with only AcceleratedFingersCount = 3 set, the
                // hash of the long 3 is 3, so the result is 41*59+3 = 2422.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                    if (this.AcceleratedFingersCount != null)
                    hash = hash * 59 + this.AcceleratedFingersCount.GetHashCode();
                    // Null properties are skipped completely rather than mixed in as zero. Because
                    // of that, an object with only AcceleratedFingersLimit = 3 set also hashes to
                    // 2422, the same as an object with only the count set to 3. Equals still tells
                    // these two apart, so the hash only narrows the search.
                    if (this.AcceleratedFingersLimit != null)
                    hash = hash * 59 + this.AcceleratedFingersLimit.GetHashCode();
                    if (this.AcceleratedIrisesCount != null)
                    hash = hash * 59 + this.AcceleratedIrisesCount.GetHashCode();
                    if (this.AcceleratedIrisesLimit != null)
                    hash = hash * 59 + this.AcceleratedIrisesLimit.GetHashCode();
                    // Properties are mixed in the same order that Equals compares them. Equal
                    // objects have the same set of nulls and the same values, so they always
                    // produce the same hash, as hash-based collections require.
                    if (this.AcceleratedFacesCount != null)
                    hash = hash * 59 + this.AcceleratedFacesCount.GetHashCode();
                    if (this.AcceleratedFacesLimit != null)
                    hash = hash * 59 + this.AcceleratedFacesLimit.GetHashCode();
                    if (this.AcceleratedPalmsCount != null)
                    hash = hash * 59 + this.AcceleratedPalmsCount.GetHashCode();
                    if (this.AcceleratedPalmsLimit != null)
                    hash = hash * 59 + this.AcceleratedPalmsLimit.GetHashCode();
                    if (this.GalleriesCount != null)
                    hash = hash * 59 + this.GalleriesCount.GetHashCode();
                    // GalleriesLimit is mixed in last, so changing it moves the result by its hash
                    // difference with no further multiplication by 59.
                    if (this.GalleriesLimit != null)
                    hash = hash * 59 + this.GalleriesLimit.GetHashCode();
                // If all ten properties are null, the loop-free chain above leaves the seed
                // untouched and the method returns 41.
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
            // The method yields no results, so DataAnnotations validation always passes for this
            // type. Nothing here rejects negative values or checks a count against its limit.
            yield break;
        }
    }
}
