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
    /// Stage of the cluster and how many of its partitions are loaded. Each field is nullable and
    /// is dropped from the JSON when null.
    /// </summary>
    [DataContract]
    public class ClusterStatus :  IEquatable<ClusterStatus>, IValidatableObject
    {
        /// <summary>
        /// Gets or Sets Stage
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StageEnum
        {

            /// <summary>
            /// Enum WAITINGNODES for value: WAITING_NODES
            /// </summary>
            [EnumMember(Value = "WAITING_NODES")]
            WAITINGNODES = 1,

            /// <summary>
            /// Enum LOADING for value: LOADING
            /// </summary>
            [EnumMember(Value = "LOADING")]
            LOADING = 2,

            /// <summary>
            /// Enum READY for value: READY
            /// </summary>
            [EnumMember(Value = "READY")]
            READY = 3        }
        /// <summary>
        /// Gets or Sets Stage
        /// </summary>
        [DataMember(Name="stage", EmitDefaultValue=false)]
        public StageEnum? Stage { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterStatus" /> class.
        /// </summary>
        /// <param name="stage">stage.</param>
        /// <param name="totalPartitionsCount">totalPartitionsCount.</param>
        /// <param name="loadedPartitionsCount">loadedPartitionsCount.</param>
        public ClusterStatus(StageEnum? Stage = default(StageEnum?), int? TotalPartitionsCount = default(int?), int? LoadedPartitionsCount = default(int?))
        {
            // No relation between the two partition counts is enforced. A loaded count above the
            // total is stored unchanged.
            this.Stage = Stage;
            this.TotalPartitionsCount = TotalPartitionsCount;
            this.LoadedPartitionsCount = LoadedPartitionsCount;
        }
        
        /// <summary>
        /// Gets or Sets TotalPartitionsCount
        /// </summary>
        [DataMember(Name="totalPartitionsCount", EmitDefaultValue=false)]
        public int? TotalPartitionsCount { get; set; }

        /// <summary>
        /// Gets or Sets LoadedPartitionsCount
        /// </summary>
        [DataMember(Name="loadedPartitionsCount", EmitDefaultValue=false)]
        public int? LoadedPartitionsCount { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class ClusterStatus {\n");
            // This prints the C# member name, such as WAITINGNODES, while the JSON carries the
            // EnumMember text, such as WAITING_NODES.
            sb.Append("  Stage: ").Append(Stage).Append("\n");
            sb.Append("  TotalPartitionsCount: ").Append(TotalPartitionsCount).Append("\n");
            sb.Append("  LoadedPartitionsCount: ").Append(LoadedPartitionsCount).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // StringEnumConverter maps Stage to and from its EnumMember strings, so the wire
            // format depends on those Value texts, not on the member names.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as ClusterStatus);
        }

        /// <summary>
        /// Returns true if ClusterStatus instances are equal
        /// </summary>
        /// <param name="other">Instance of ClusterStatus to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ClusterStatus other)
        {
            if (other == null)
                return false;

            // Stage, TotalPartitionsCount and LoadedPartitionsCount must all match. Null is equal
            // only to null.
            return 
                (
                    this.Stage == other.Stage ||
                    this.Stage != null &&
                    this.Stage.Equals(other.Stage)
                ) && 
                (
                    this.TotalPartitionsCount == other.TotalPartitionsCount ||
                    this.TotalPartitionsCount != null &&
                    this.TotalPartitionsCount.Equals(other.TotalPartitionsCount)
                ) && 
                (
                    this.LoadedPartitionsCount == other.LoadedPartitionsCount ||
                    this.LoadedPartitionsCount != null &&
                    this.LoadedPartitionsCount.Equals(other.LoadedPartitionsCount)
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
                // Fields are folded in order as hash * 59 + field hash. For example, with only
                // TotalPartitionsCount = 5 set, the result is 41 * 59 + 5 = 2424.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                    if (this.Stage != null)
                    hash = hash * 59 + this.Stage.GetHashCode();
                    if (this.TotalPartitionsCount != null)
                    hash = hash * 59 + this.TotalPartitionsCount.GetHashCode();
                    if (this.LoadedPartitionsCount != null)
                    hash = hash * 59 + this.LoadedPartitionsCount.GetHashCode();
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
            // There are no declared constraints, so this always yields no results.
            yield break;
        }
    }
}
