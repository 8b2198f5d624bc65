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
    /// FederationConnectionStatus
    /// </summary>
    [DataContract]
    public class FederationConnectionStatus : IEquatable<FederationConnectionStatus>, IValidatableObject
    {
        /// <summary>
        /// Defines Direction
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum DirectionEnum
        {
            /// <summary>
            /// Enum OUTGOING for value: OUTGOING
            /// </summary>
            [EnumMember(Value = "OUTGOING")]
            OUTGOING = 1,

            /// <summary>
            /// Enum INCOMING for value: INCOMING
            /// </summary>
            [EnumMember(Value = "INCOMING")]
            INCOMING = 2
        }


        /// <summary>
        /// Gets or Sets Direction
        /// </summary>
        [DataMember(Name = "direction", EmitDefaultValue = false)]
        public DirectionEnum? Direction { get; set; }
        /// <summary>
        /// Defines Stage
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StageEnum
        {
            /// <summary>
            /// Enum RETRYING for value: RETRYING
            /// </summary>
            [EnumMember(Value = "RETRYING")]
            RETRYING = 1,

            /// <summary>
            /// Enum INITED for value: INITED
            /// </summary>
            [EnumMember(Value = "INITED")]
            INITED = 2,

            /// <summary>
            /// Enum RUNNING for value: RUNNING
            /// </summary>
            [EnumMember(Value = "RUNNING")]
            RUNNING = 3,

            /// <summary>
            /// Enum FINISHED for value: FINISHED
            /// </summary>
            [EnumMember(Value = "FINISHED")]
            FINISHED = 4,

            /// <summary>
            /// Enum BELOWRETENTIONPOINT for value: BELOW_RETENTION_POINT
            /// </summary>
            [EnumMember(Value = "BELOW_RETENTION_POINT")]
            BELOWRETENTIONPOINT = 5
        }


        /// <summary>
        /// Gets or Sets Stage
        /// </summary>
        [DataMember(Name = "stage", EmitDefaultValue = false)]
        public StageEnum? Stage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FederationConnectionStatus" /> class.
        /// </summary>
        /// <param name="Direction">Direction.</param>
        /// <param name="ClusterId">ClusterId.</param>
        /// <param name="Stage">Stage.</param>
        /// <param name="Addresses">Addresses.</param>
        public FederationConnectionStatus(DirectionEnum? Direction = default(DirectionEnum?), string ClusterId = default(string), StageEnum? Stage = default(StageEnum?), List<string> Addresses = default(List<string>))
        {
            // The address list is stored by reference and not copied, so it stays shared with the
            // caller.
            this.Direction = Direction;
            this.ClusterId = ClusterId;
            this.Stage = Stage;
            this.Addresses = Addresses;
        }

        /// <summary>
        /// Gets or Sets ClusterId
        /// </summary>
        [DataMember(Name = "clusterId", EmitDefaultValue = false)]
        public string ClusterId { get; set; }

        /// <summary>
        /// Gets or Sets Addresses
        /// </summary>
        [DataMember(Name = "addresses", EmitDefaultValue = false)]
        public List<string> Addresses { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class FederationConnectionStatus {\n");
            // Direction and Stage print as their C# member names. Stage therefore prints
            // BELOWRETENTIONPOINT here, while the JSON text for the same value is
            // "BELOW_RETENTION_POINT".
            sb.Append("  Direction: ").Append(Direction).Append("\n");
            sb.Append("  ClusterId: ").Append(ClusterId).Append("\n");
            sb.Append("  Stage: ").Append(Stage).Append("\n");
            // The address list prints through List.ToString, which gives the type name and not the
            // addresses.
            sb.Append("  Addresses: ").Append(Addresses).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // Stage is written as its EnumMember text, so the underscores in BELOW_RETENTION_POINT
            // appear only in JSON. Properties that are null are left out of the output.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // A null input or an object of another type falls through the cast to null, so the
            // result is false.
            return this.Equals(input as FederationConnectionStatus);
        }

        /// <summary>
        /// Returns true if FederationConnectionStatus instances are equal
        /// </summary>
        /// <param name="input">Instance of FederationConnectionStatus to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(FederationConnectionStatus input)
        {
            if (input == null)
                return false;

            return
                (
                    this.Direction == input.Direction ||
                    (this.Direction != null &&
                    this.Direction.Equals(input.Direction))
                ) &&
                (
                    this.ClusterId == input.ClusterId ||
                    (this.ClusterId != null &&
                    this.ClusterId.Equals(input.ClusterId))
                ) &&
                (
                    this.Stage == input.Stage ||
                    (this.Stage != null &&
                    this.Stage.Equals(input.Stage))
                ) &&
                (
                    this.Addresses == input.Addresses ||
                    this.Addresses != null && input.Addresses != null &&
                    this.Addresses.SequenceEqual(input.Addresses)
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
                // Starting from 41 and multiplying by 59 per non-null field, an object with only
                // Direction = OUTGOING gives 41 * 59 + 1 = 2420, since an enum hashes as its
                // number.
                int hashCode = 41;
                if (this.Direction != null)
                    hashCode = hashCode * 59 + this.Direction.GetHashCode();
                if (this.ClusterId != null)
                    hashCode = hashCode * 59 + this.ClusterId.GetHashCode();
                if (this.Stage != null)
                    hashCode = hashCode * 59 + this.Stage.GetHashCode();
                // The list adds its own List.GetHashCode, which comes from the list instance and
                // not from the address items.
                if (this.Addresses != null)
                    hashCode = hashCode * 59 + this.Addresses.Aggregate(17, (h, a) => h * 59 + (a == null ? 0 : a.GetHashCode()));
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
            // No rules are checked, so validation passes every combination of direction, stage, id
            // and addresses.
            yield break;
        }
    }
}
