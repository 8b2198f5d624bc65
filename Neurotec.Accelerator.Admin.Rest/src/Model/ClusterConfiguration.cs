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
    /// Cluster settings sent or received as one object. Any field left null is omitted from the
    /// JSON, so a partial object carries only the values that are set.
    /// </summary>
    [DataContract]
    public class ClusterConfiguration :  IEquatable<ClusterConfiguration>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterConfiguration" /> class.
        /// </summary>
        /// <param name="clusterToStart">clusterToStart.</param>
        /// <param name="clusterToStop">clusterToStop.</param>
        /// <param name="clusterAllowClear">clusterAllowClear.</param>
        /// <param name="clusterAllowNonAcceleratedModalities">clusterAllowNonAcceleratedModalities.</param>
        /// <param name="maxTaskCount">maxTaskCount.</param>
        /// <param name="engineConfiguration">engineConfiguration.</param>
        public ClusterConfiguration(int? ClusterToStart = default(int?), int? ClusterToStop = default(int?), bool? ClusterAllowClear = default(bool?), bool? ClusterAllowNonAcceleratedModalities = default(bool?), int? MaxTaskCount = default(int?), EngineConfiguration EngineConfiguration = default(EngineConfiguration))
        {
            // Nothing is range-checked here. MaxTaskCount may be zero or negative, and the cluster
            // numbers are stored as given.
            this.ClusterToStart = ClusterToStart;
            this.ClusterToStop = ClusterToStop;
            this.ClusterAllowClear = ClusterAllowClear;
            this.ClusterAllowNonAcceleratedModalities = ClusterAllowNonAcceleratedModalities;
            this.MaxTaskCount = MaxTaskCount;
            this.EngineConfiguration = EngineConfiguration;
        }
        
        /// <summary>
        /// Gets or Sets ClusterToStart
        /// </summary>
        [DataMember(Name="clusterToStart", EmitDefaultValue=false)]
        public int? ClusterToStart { get; set; }

        /// <summary>
        /// Gets or Sets ClusterToStop
        /// </summary>
        [DataMember(Name="clusterToStop", EmitDefaultValue=false)]
        public int? ClusterToStop { get; set; }

        /// <summary>
        /// Gets or Sets ClusterAllowClear
        /// </summary>
        [DataMember(Name="clusterAllowClear", EmitDefaultValue=false)]
        public bool? ClusterAllowClear { get; set; }

        /// <summary>
        /// Gets or Sets ClusterAllowNonAcceleratedModalities
        /// </summary>
        [DataMember(Name="clusterAllowNonAcceleratedModalities", EmitDefaultValue=false)]
        public bool? ClusterAllowNonAcceleratedModalities { get; set; }

        /// <summary>
        /// Gets or Sets MaxTaskCount
        /// </summary>
        [DataMember(Name="maxTaskCount", EmitDefaultValue=false)]
        public int? MaxTaskCount { get; set; }

        /// <summary>
        /// Gets or Sets EngineConfiguration
        /// </summary>
        [DataMember(Name="engineConfiguration", EmitDefaultValue=false)]
        public EngineConfiguration EngineConfiguration { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class ClusterConfiguration {\n");
            sb.Append("  ClusterToStart: ").Append(ClusterToStart).Append("\n");
            sb.Append("  ClusterToStop: ").Append(ClusterToStop).Append("\n");
            sb.Append("  ClusterAllowClear: ").Append(ClusterAllowClear).Append("\n");
            sb.Append("  ClusterAllowNonAcceleratedModalities: ").Append(ClusterAllowNonAcceleratedModalities).Append("\n");
            sb.Append("  MaxTaskCount: ").Append(MaxTaskCount).Append("\n");
            // The nested configuration prints through its own ToString. A null value leaves the
            // line empty after the label.
            sb.Append("  EngineConfiguration: ").Append(EngineConfiguration).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // The nested EngineConfiguration is serialized as a sub-object and is omitted when
            // null.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="obj">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as ClusterConfiguration);
        }

        /// <summary>
        /// Returns true if ClusterConfiguration instances are equal
        /// </summary>
        /// <param name="other">Instance of ClusterConfiguration to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ClusterConfiguration other)
        {
            if (other == null)
                return false;

            // The first four fields and MaxTaskCount compare by value. EngineConfiguration first
            // checks for the same reference or both null, then falls back to its own Equals.
            return 
                (
                    this.ClusterToStart == other.ClusterToStart ||
                    this.ClusterToStart != null &&
                    this.ClusterToStart.Equals(other.ClusterToStart)
                ) && 
                (
                    this.ClusterToStop == other.ClusterToStop ||
                    this.ClusterToStop != null &&
                    this.ClusterToStop.Equals(other.ClusterToStop)
                ) && 
                (
                    this.ClusterAllowClear == other.ClusterAllowClear ||
                    this.ClusterAllowClear != null &&
                    this.ClusterAllowClear.Equals(other.ClusterAllowClear)
                ) && 
                (
                    this.ClusterAllowNonAcceleratedModalities == other.ClusterAllowNonAcceleratedModalities ||
                    this.ClusterAllowNonAcceleratedModalities != null &&
                    this.ClusterAllowNonAcceleratedModalities.Equals(other.ClusterAllowNonAcceleratedModalities)
                ) && 
                (
                    this.MaxTaskCount == other.MaxTaskCount ||
                    this.MaxTaskCount != null &&
                    this.MaxTaskCount.Equals(other.MaxTaskCount)
                ) && 
                (
                    this.EngineConfiguration == other.EngineConfiguration ||
                    this.EngineConfiguration != null &&
                    this.EngineConfiguration.Equals(other.EngineConfiguration)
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
                // This uses the same seed 41 and factor 59 as the other models. For example, with
                // only MaxTaskCount = 5 set, the result is 41 * 59 + 5 = 2424.
                int hash = 41;
                // Suitable nullity checks etc, of course :)
                    if (this.ClusterToStart != null)
                    hash = hash * 59 + this.ClusterToStart.GetHashCode();
                    if (this.ClusterToStop != null)
                    hash = hash * 59 + this.ClusterToStop.GetHashCode();
                    if (this.ClusterAllowClear != null)
                    hash = hash * 59 + this.ClusterAllowClear.GetHashCode();
                    if (this.ClusterAllowNonAcceleratedModalities != null)
                    hash = hash * 59 + this.ClusterAllowNonAcceleratedModalities.GetHashCode();
                    if (this.MaxTaskCount != null)
                    hash = hash * 59 + this.MaxTaskCount.GetHashCode();
                    // The nested object's hash must agree with its Equals, or hashed lookups of
                    // equal configurations can miss.
                    if (this.EngineConfiguration != null)
                    hash = hash * 59 + this.EngineConfiguration.GetHashCode();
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
            // No rules are declared, so every instance passes validation.
            yield break;
        }
    }
}
