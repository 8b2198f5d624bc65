/*
 * Defines the JSON data contract for an engine configuration: three enums serialized as strings, a
 * list of accelerated modalities, and a set of nullable numeric and boolean settings. The
 * constructor only stores its arguments. Every member is a settable property that defaults to
 * null, so any subset can be left unset. ToJson serializes through Newtonsoft using the DataMember
 * names and drops null properties, while ToString builds a plain-text dump. Equals and GetHashCode
 * cover the same members with matching rules: ordered sequence comparison for the modality list
 * and value comparison for the rest. Validation accepts every instance.
 */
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
    /// EngineConfiguration
    /// </summary>
    [DataContract]
    public class EngineConfiguration : IEquatable<EngineConfiguration>, IValidatableObject
    {
        /// <summary>
        /// Defines AcceleratedModalities
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum AcceleratedModalitiesEnum
        {
            /// <summary>
            /// Enum FACE for value: FACE
            /// </summary>
            [EnumMember(Value = "FACE")]
            FACE = 1,

            /// <summary>
            /// Enum FINGER for value: FINGER
            /// </summary>
            [EnumMember(Value = "FINGER")]
            FINGER = 2,

            /// <summary>
            /// Enum IRIS for value: IRIS
            /// </summary>
            [EnumMember(Value = "IRIS")]
            IRIS = 3,

            /// <summary>
            /// Enum PALM for value: PALM
            /// </summary>
            [EnumMember(Value = "PALM")]
            PALM = 4
        }


        /// <summary>
        /// Gets or Sets AcceleratedModalities
        /// </summary>
        [DataMember(Name = "acceleratedModalities", EmitDefaultValue = false)]
        public List<AcceleratedModalitiesEnum> AcceleratedModalities { get; set; }

        /// <summary>
        /// Defines FingersTemplateCompression
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FingersTemplateCompressionEnum
        {
            /// <summary>
            /// Enum NONE for value: NONE
            /// </summary>
            [EnumMember(Value = "NONE")]
            NONE = 1,

            /// <summary>
            /// Enum LOSSLESS for value: LOSSLESS
            /// </summary>
            [EnumMember(Value = "LOSSLESS")]
            LOSSLESS = 2,

            /// <summary>
            /// Enum LOSSY for value: LOSSY
            /// </summary>
            [EnumMember(Value = "LOSSY")]
            LOSSY = 3
        }


        /// <summary>
        /// Gets or Sets FingersTemplateCompression
        /// </summary>
        [DataMember(Name = "fingersTemplateCompression", EmitDefaultValue = false)]
        public FingersTemplateCompressionEnum? FingersTemplateCompression { get; set; }
        /// <summary>
        /// Defines FacesAcceleratedTemplateSize
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum FacesAcceleratedTemplateSizeEnum
        {
            /// <summary>
            /// Enum SMALL for value: SMALL
            /// </summary>
            [EnumMember(Value = "SMALL")]
            SMALL = 1,

            /// <summary>
            /// Enum MEDIUM for value: MEDIUM
            /// </summary>
            [EnumMember(Value = "MEDIUM")]
            MEDIUM = 2,

            /// <summary>
            /// Enum LARGE for value: LARGE
            /// </summary>
            [EnumMember(Value = "LARGE")]
            LARGE = 3
        }


        /// <summary>
        /// Gets or Sets FacesAcceleratedTemplateSize
        /// </summary>
        [DataMember(Name = "facesAcceleratedTemplateSize", EmitDefaultValue = false)]
        public FacesAcceleratedTemplateSizeEnum? FacesAcceleratedTemplateSize { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EngineConfiguration" /> class.
        /// </summary>
        /// <param name="AcceleratedModalities">AcceleratedModalities.</param>
        /// <param name="FingersMaximalRotation">FingersMaximalRotation.</param>
        /// <param name="FingersTurboUseAdaptiveSpeed">FingersTurboUseAdaptiveSpeed.</param>
        /// <param name="FingersTurboSpeedLevel">FingersTurboSpeedLevel.</param>
        /// <param name="FingersTemplateCompression">FingersTemplateCompression.</param>
        /// <param name="IrisesMaximalRotation">IrisesMaximalRotation.</param>
        /// <param name="FacesAcceleratedTemplateSize">FacesAcceleratedTemplateSize.</param>
        /// <param name="P1">P1.</param>
        /// <param name="P2">P2.</param>
        /// <param name="P3">P3.</param>
        /// <param name="P4">P4.</param>
        /// <param name="P5">P5.</param>
        /// <param name="P6">P6.</param>
        /// <param name="P7">P7.</param>
        /// <param name="P8">P8.</param>
        /// <param name="P9">P9.</param>
        /// <param name="P10">P10.</param>
        /// <param name="P11">P11.</param>
        /// <param name="P12">P12.</param>
        /// <param name="P13">P13.</param>
        /// <param name="P14">P14.</param>
        /// <param name="P16">P16.</param>
        public EngineConfiguration(List<AcceleratedModalitiesEnum> AcceleratedModalities = default(List<AcceleratedModalitiesEnum>), float? FingersMaximalRotation = default(float?), bool? FingersTurboUseAdaptiveSpeed = default(bool?), int? FingersTurboSpeedLevel = default(int?), FingersTemplateCompressionEnum? FingersTemplateCompression = default(FingersTemplateCompressionEnum?), float? IrisesMaximalRotation = default(float?), FacesAcceleratedTemplateSizeEnum? FacesAcceleratedTemplateSize = default(FacesAcceleratedTemplateSizeEnum?), int? P1 = default(int?), int? P2 = default(int?), int? P3 = default(int?), int? P4 = default(int?), int? P5 = default(int?), int? P6 = default(int?), int? P7 = default(int?), int? P8 = default(int?), int? P9 = default(int?), int? P10 = default(int?), int? P11 = default(int?), int? P12 = default(int?), int? P13 = default(int?), int? P14 = default(int?), int? P16 = default(int?))
        {
            // The caller's list reference is stored as is, not copied. Later changes the caller
            // makes to that list show up here and also change the results of Equals and
            // GetHashCode. Omitting the argument or passing null leaves the property null, and
            // ToJson then leaves it out.
            this.AcceleratedModalities = AcceleratedModalities;
            // Each nullable setting is assigned unchanged. No range or sign check happens here or
            // in Validate, so a negative rotation or speed level is kept as given.
            this.FingersMaximalRotation = FingersMaximalRotation;
            this.FingersTurboUseAdaptiveSpeed = FingersTurboUseAdaptiveSpeed;
            this.FingersTurboSpeedLevel = FingersTurboSpeedLevel;
            // The enum members are numbered from 1 and none has the value 0, so a null setting is
            // distinct from every named member.
            this.FingersTemplateCompression = FingersTemplateCompression;
            this.IrisesMaximalRotation = IrisesMaximalRotation;
            this.FacesAcceleratedTemplateSize = FacesAcceleratedTemplateSize;
            // P1 through P16 are copied one to one into the like-named properties. A null default
            // keeps a property out of the JSON output, whereas an explicit 0 is written.
            this.P1 = P1;
            this.P2 = P2;
            this.P3 = P3;
            this.P4 = P4;
            this.P5 = P5;
            this.P6 = P6;
            this.P7 = P7;
            this.P8 = P8;
            this.P9 = P9;
            this.P10 = P10;
            this.P11 = P11;
            this.P12 = P12;
            this.P13 = P13;
            this.P14 = P14;
            this.P16 = P16;
        }

        /// <summary>
        /// Gets or Sets FingersMaximalRotation
        /// </summary>
        [DataMember(Name = "fingersMaximalRotation", EmitDefaultValue = false)]
        public float? FingersMaximalRotation { get; set; }

        /// <summary>
        /// Gets or Sets FingersTurboUseAdaptiveSpeed
        /// </summary>
        [DataMember(Name = "fingersTurboUseAdaptiveSpeed", EmitDefaultValue = false)]
        public bool? FingersTurboUseAdaptiveSpeed { get; set; }

        /// <summary>
        /// Gets or Sets FingersTurboSpeedLevel
        /// </summary>
        [DataMember(Name = "fingersTurboSpeedLevel", EmitDefaultValue = false)]
        public int? FingersTurboSpeedLevel { get; set; }

        /// <summary>
        /// Gets or Sets IrisesMaximalRotation
        /// </summary>
        [DataMember(Name = "irisesMaximalRotation", EmitDefaultValue = false)]
        public float? IrisesMaximalRotation { get; set; }

        /// <summary>
        /// Gets or Sets P1
        /// </summary>
        [DataMember(Name = "p1", EmitDefaultValue = false)]
        public int? P1 { get; set; }

        /// <summary>
        /// Gets or Sets P2
        /// </summary>
        [DataMember(Name = "p2", EmitDefaultValue = false)]
        public int? P2 { get; set; }

        /// <summary>
        /// Gets or Sets P3
        /// </summary>
        [DataMember(Name = "p3", EmitDefaultValue = false)]
        public int? P3 { get; set; }

        /// <summary>
        /// Gets or Sets P4
        /// </summary>
        [DataMember(Name = "p4", EmitDefaultValue = false)]
        public int? P4 { get; set; }

        /// <summary>
        /// Gets or Sets P5
        /// </summary>
        [DataMember(Name = "p5", EmitDefaultValue = false)]
        public int? P5 { get; set; }

        /// <summary>
        /// Gets or Sets P6
        /// </summary>
        [DataMember(Name = "p6", EmitDefaultValue = false)]
        public int? P6 { get; set; }

        /// <summary>
        /// Gets or Sets P7
        /// </summary>
        [DataMember(Name = "p7", EmitDefaultValue = false)]
        public int? P7 { get; set; }

        /// <summary>
        /// Gets or Sets P8
        /// </summary>
        [DataMember(Name = "p8", EmitDefaultValue = false)]
        public int? P8 { get; set; }

        /// <summary>
        /// Gets or Sets P9
        /// </summary>
        [DataMember(Name = "p9", EmitDefaultValue = false)]
        public int? P9 { get; set; }

        /// <summary>
        /// Gets or Sets P10
        /// </summary>
        [DataMember(Name = "p10", EmitDefaultValue = false)]
        public int? P10 { get; set; }

        /// <summary>
        /// Gets or Sets P11
        /// </summary>
        [DataMember(Name = "p11", EmitDefaultValue = false)]
        public int? P11 { get; set; }

        /// <summary>
        /// Gets or Sets P12
        /// </summary>
        [DataMember(Name = "p12", EmitDefaultValue = false)]
        public int? P12 { get; set; }

        /// <summary>
        /// Gets or Sets P13
        /// </summary>
        [DataMember(Name = "p13", EmitDefaultValue = false)]
        public int? P13 { get; set; }

        /// <summary>
        /// Gets or Sets P14
        /// </summary>
        [DataMember(Name = "p14", EmitDefaultValue = false)]
        public int? P14 { get; set; }

        /// <summary>
        /// Gets or Sets P16
        /// </summary>
        [DataMember(Name = "p16", EmitDefaultValue = false)]
        public int? P16 { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Builds a multi-line text dump with one "Name: value" line per property, in
            // declaration order, for logs and debugging. It is not the wire format, which ToJson
            // produces.
            var sb = new StringBuilder();
            sb.Append("class EngineConfiguration {\n");
            // The list goes through StringBuilder.Append(object), which calls List<T>.ToString and
            // so writes the list's type name rather than its elements. A null list writes nothing
            // after the label.
            sb.Append("  AcceleratedModalities: ").Append(AcceleratedModalities).Append("\n");
            // An unset nullable boxes to null and appends nothing, so it shows as an empty label.
            // Set floats are formatted with the current culture, so the decimal separator can
            // differ between machines.
            sb.Append("  FingersMaximalRotation: ").Append(FingersMaximalRotation).Append("\n");
            sb.Append("  FingersTurboUseAdaptiveSpeed: ").Append(FingersTurboUseAdaptiveSpeed).Append("\n");
            sb.Append("  FingersTurboSpeedLevel: ").Append(FingersTurboSpeedLevel).Append("\n");
            // Enum values print their member names, such as LOSSLESS, which here match the
            // EnumMember strings used in JSON.
            sb.Append("  FingersTemplateCompression: ").Append(FingersTemplateCompression).Append("\n");
            sb.Append("  IrisesMaximalRotation: ").Append(IrisesMaximalRotation).Append("\n");
            sb.Append("  FacesAcceleratedTemplateSize: ").Append(FacesAcceleratedTemplateSize).Append("\n");
            sb.Append("  P1: ").Append(P1).Append("\n");
            sb.Append("  P2: ").Append(P2).Append("\n");
            sb.Append("  P3: ").Append(P3).Append("\n");
            sb.Append("  P4: ").Append(P4).Append("\n");
            sb.Append("  P5: ").Append(P5).Append("\n");
            sb.Append("  P6: ").Append(P6).Append("\n");
            sb.Append("  P7: ").Append(P7).Append("\n");
            sb.Append("  P8: ").Append(P8).Append("\n");
            sb.Append("  P9: ").Append(P9).Append("\n");
            sb.Append("  P10: ").Append(P10).Append("\n");
            sb.Append("  P11: ").Append(P11).Append("\n");
            sb.Append("  P12: ").Append(P12).Append("\n");
            sb.Append("  P13: ").Append(P13).Append("\n");
            sb.Append("  P14: ").Append(P14).Append("\n");
            sb.Append("  P16: ").Append(P16).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public string ToJson()
        {
            // Newtonsoft honors the DataContract and DataMember attributes, so the JSON keys are
            // the camelCase DataMember names. EmitDefaultValue = false makes it skip every
            // property that is null. Enums, including each list item, are written as their
            // EnumMember strings through the StringEnumConverter on the enum types. Example: with
            // only FingersTurboSpeedLevel = 0 set, the output is { "fingersTurboSpeedLevel": 0 },
            // because the default of an int? is null, not 0.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            // The as-cast turns null, or an object of any other type, into null, which the typed
            // overload rejects. Comparing with a string or a plain object therefore returns false
            // rather than throwing.
            return this.Equals(input as EngineConfiguration);
        }

        /// <summary>
        /// Returns true if EngineConfiguration instances are equal
        /// </summary>
        /// <param name="input">Instance of EngineConfiguration to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(EngineConfiguration input)
        {
            // A null argument is never equal. The == here is a reference comparison, since the
            // class does not overload the operator. Passing the same instance as input still goes
            // through the full field comparison below.
            if (input == null)
                return false;

            // Every member must match, checked in declaration order with short-circuit &&. The
            // list matches when both references are the same (including both null), or when both
            // lists hold the same values in the same order. So [FACE, FINGER] and [FINGER, FACE]
            // differ, and a null list never equals an empty one. For nullable members, == on two
            // nulls is true and two set values compare by value. The Equals fallback also makes
            // two NaN rotations equal, though NaN == NaN is false.
            return
                (
                    this.AcceleratedModalities == input.AcceleratedModalities ||
                    this.AcceleratedModalities != null && input.AcceleratedModalities != null &&
                    this.AcceleratedModalities.SequenceEqual(input.AcceleratedModalities)
                ) &&
                (
                    this.FingersMaximalRotation == input.FingersMaximalRotation ||
                    (this.FingersMaximalRotation != null &&
                    this.FingersMaximalRotation.Equals(input.FingersMaximalRotation))
                ) &&
                (
                    this.FingersTurboUseAdaptiveSpeed == input.FingersTurboUseAdaptiveSpeed ||
                    (this.FingersTurboUseAdaptiveSpeed != null &&
                    this.FingersTurboUseAdaptiveSpeed.Equals(input.FingersTurboUseAdaptiveSpeed))
                ) &&
                (
                    this.FingersTurboSpeedLevel == input.FingersTurboSpeedLevel ||
                    (this.FingersTurboSpeedLevel != null &&
                    this.FingersTurboSpeedLevel.Equals(input.FingersTurboSpeedLevel))
                ) &&
                (
                    this.FingersTemplateCompression == input.FingersTemplateCompression ||
                    (this.FingersTemplateCompression != null &&
                    this.FingersTemplateCompression.Equals(input.FingersTemplateCompression))
                ) &&
                (
                    this.IrisesMaximalRotation == input.IrisesMaximalRotation ||
                    (this.IrisesMaximalRotation != null &&
                    this.IrisesMaximalRotation.Equals(input.IrisesMaximalRotation))
                ) &&
                (
                    this.FacesAcceleratedTemplateSize == input.FacesAcceleratedTemplateSize ||
                    (this.FacesAcceleratedTemplateSize != null &&
                    this.FacesAcceleratedTemplateSize.Equals(input.FacesAcceleratedTemplateSize))
                ) &&
                (
                    this.P1 == input.P1 ||
                    (this.P1 != null &&
                    this.P1.Equals(input.P1))
                ) &&
                (
                    this.P2 == input.P2 ||
                    (this.P2 != null &&
                    this.P2.Equals(input.P2))
                ) &&
                (
                    this.P3 == input.P3 ||
                    (this.P3 != null &&
                    this.P3.Equals(input.P3))
                ) &&
                (
                    this.P4 == input.P4 ||
                    (this.P4 != null &&
                    this.P4.Equals(input.P4))
                ) &&
                (
                    this.P5 == input.P5 ||
                    (this.P5 != null &&
                    this.P5.Equals(input.P5))
                ) &&
                (
                    this.P6 == input.P6 ||
                    (this.P6 != null &&
                    this.P6.Equals(input.P6))
                ) &&
                (
                    this.P7 == input.P7 ||
                    (this.P7 != null &&
                    this.P7.Equals(input.P7))
                ) &&
                (
                    this.P8 == input.P8 ||
                    (this.P8 != null &&
                    this.P8.Equals(input.P8))
                ) &&
                (
                    this.P9 == input.P9 ||
                    (this.P9 != null &&
                    this.P9.Equals(input.P9))
                ) &&
                (
                    this.P10 == input.P10 ||
                    (this.P10 != null &&
                    this.P10.Equals(input.P10))
                ) &&
                (
                    this.P11 == input.P11 ||
                    (this.P11 != null &&
                    this.P11.Equals(input.P11))
                ) &&
                (
                    this.P12 == input.P12 ||
                    (this.P12 != null &&
                    this.P12.Equals(input.P12))
                ) &&
                (
                    this.P13 == input.P13 ||
                    (this.P13 != null &&
                    this.P13.Equals(input.P13))
                ) &&
                (
                    this.P14 == input.P14 ||
                    (this.P14 != null &&
                    this.P14.Equals(input.P14))
                ) &&
                (
                    this.P16 == input.P16 ||
                    (this.P16 != null &&
                    this.P16.Equals(input.P16))
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Multiplying by 59 once per member soon exceeds the int range; the unchecked block
            // keeps this from throwing even when the project enables overflow checking.
            unchecked // Overflow is fine, just wrap
            {
                // Seed for the running hash. With every property null the result is exactly 41,
                // and each set property folds in as hash * 59 + its own hash.
                int hashCode = 41;
                // The list is folded element by element from 17, so order matters just as it does
                // for SequenceEqual. An enum's hash is its underlying value: [FACE, FINGER] gives
                // 17 * 59 + 1 = 1004, then 1004 * 59 + 2 = 59238, and the running hash becomes 41
                // * 59 + 59238 = 61657. An empty list still contributes 17, so it hashes apart
                // from a null list.
                if (this.AcceleratedModalities != null)
                    hashCode = hashCode * 59 + this.AcceleratedModalities.Aggregate(17, (h, m) => h * 59 + m.GetHashCode());
                // Null members are skipped rather than hashed as zero, so a null property leaves
                // the running value untouched.
                if (this.FingersMaximalRotation != null)
                    hashCode = hashCode * 59 + this.FingersMaximalRotation.GetHashCode();
                if (this.FingersTurboUseAdaptiveSpeed != null)
                    hashCode = hashCode * 59 + this.FingersTurboUseAdaptiveSpeed.GetHashCode();
                if (this.FingersTurboSpeedLevel != null)
                    hashCode = hashCode * 59 + this.FingersTurboSpeedLevel.GetHashCode();
                if (this.FingersTemplateCompression != null)
                    hashCode = hashCode * 59 + this.FingersTemplateCompression.GetHashCode();
                if (this.IrisesMaximalRotation != null)
                    hashCode = hashCode * 59 + this.IrisesMaximalRotation.GetHashCode();
                if (this.FacesAcceleratedTemplateSize != null)
                    hashCode = hashCode * 59 + this.FacesAcceleratedTemplateSize.GetHashCode();
                // Because skipped members leave no trace, instances that differ only in which
                // property holds a value can collide. P1 = 3 alone and P2 = 3 alone both give 41 *
                // 59 + 3 = 2422. This is permitted, since Equals still tells them apart; only
                // equal objects must hash alike.
                if (this.P1 != null)
                    hashCode = hashCode * 59 + this.P1.GetHashCode();
                if (this.P2 != null)
                    hashCode = hashCode * 59 + this.P2.GetHashCode();
                if (this.P3 != null)
                    hashCode = hashCode * 59 + this.P3.GetHashCode();
                if (this.P4 != null)
                    hashCode = hashCode * 59 + this.P4.GetHashCode();
                if (this.P5 != null)
                    hashCode = hashCode * 59 + this.P5.GetHashCode();
                if (this.P6 != null)
                    hashCode = hashCode * 59 + this.P6.GetHashCode();
                if (this.P7 != null)
                    hashCode = hashCode * 59 + this.P7.GetHashCode();
                if (this.P8 != null)
                    hashCode = hashCode * 59 + this.P8.GetHashCode();
                if (this.P9 != null)
                    hashCode = hashCode * 59 + this.P9.GetHashCode();
                if (this.P10 != null)
                    hashCode = hashCode * 59 + this.P10.GetHashCode();
                if (this.P11 != null)
                    hashCode = hashCode * 59 + this.P11.GetHashCode();
                if (this.P12 != null)
                    hashCode = hashCode * 59 + this.P12.GetHashCode();
                if (this.P13 != null)
                    hashCode = hashCode * 59 + this.P13.GetHashCode();
                if (this.P14 != null)
                    hashCode = hashCode * 59 + this.P14.GetHashCode();
                if (this.P16 != null)
                    hashCode = hashCode * 59 + this.P16.GetHashCode();
                // The hash is computed from the current, mutable property values. An instance
                // changed after being added to a HashSet, or after being used as a Dictionary key,
                // will no longer be found under its old hash.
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
            // Yields no results, so DataAnnotations validation accepts every instance, including
            // one with all properties null or with negative numbers.
            yield break;
        }
    }
}
