/*
 * Holds VPN network settings (address, mask, UDP port and cipher) together with key settings: CA
 * and key lifetimes in days, key size, and the country, province, city, email and organisation
 * fields. It is a data-contract object that can be printed as text or as JSON and compared by
 * value. All twelve values are optional, and null means unset. A null value is dropped by ToJson,
 * printed blank by ToString, skipped by GetHashCode and matched only by another null in Equals.
 * The class never parses the values or checks them against each other.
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
    /// VpnConfiguration
    /// </summary>
    [DataContract]
    public class VpnConfiguration :  IEquatable<VpnConfiguration>, IValidatableObject
    {

        /// <summary>
        /// Defines Cipher
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum CipherEnum
        {
            
            /// <summary>
            /// Enum AES128CBC for value: AES_128_CBC
            /// </summary>
            [EnumMember(Value = "AES_128_CBC")]
            AES128CBC = 1,
            
            /// <summary>
            /// Enum BFCBC for value: BF_CBC
            /// </summary>
            [EnumMember(Value = "BF_CBC")]
            BFCBC = 2,
            
            /// <summary>
            /// Enum DESEDE3CBC for value: DES_EDE3_CBC
            /// </summary>
            [EnumMember(Value = "DES_EDE3_CBC")]
            DESEDE3CBC = 3
        }

        /// <summary>
        /// Gets or Sets Cipher
        /// </summary>
        [DataMember(Name="cipher", EmitDefaultValue=false)]
        public CipherEnum? Cipher { get; set; }
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnConfiguration" /> class.
        /// </summary>
        /// <param name="NetworkAddress">NetworkAddress.</param>
        /// <param name="NetworkMask">NetworkMask.</param>
        /// <param name="UdpPort">UdpPort.</param>
        /// <param name="Cipher">Cipher.</param>
        /// <param name="CaExpireDays">CaExpireDays.</param>
        /// <param name="KeyExpireDays">KeyExpireDays.</param>
        /// <param name="KeySize">KeySize.</param>
        /// <param name="KeyCountry">KeyCountry.</param>
        /// <param name="KeyProvince">KeyProvince.</param>
        /// <param name="KeyCity">KeyCity.</param>
        /// <param name="KeyEmail">KeyEmail.</param>
        /// <param name="KeyOrg">KeyOrg.</param>
        public VpnConfiguration(string NetworkAddress = null, string NetworkMask = null, int? UdpPort = null, CipherEnum? Cipher = null, int? CaExpireDays = null, int? KeyExpireDays = null, int? KeySize = null, string KeyCountry = null, string KeyProvince = null, string KeyCity = null, string KeyEmail = null, string KeyOrg = null)
        {
            // The arguments are stored without parsing, so NetworkAddress and NetworkMask stay
            // plain strings. A malformed text such as "10.8.0" is accepted, and any omitted
            // argument leaves its property null.
            this.NetworkAddress = NetworkAddress;
            this.NetworkMask = NetworkMask;
            // UdpPort is kept as given, with no range check, so values below 0 or above 65535 are
            // stored unchanged.
            this.UdpPort = UdpPort;
            this.Cipher = Cipher;
            // CaExpireDays and KeyExpireDays are independent numbers of days. Nothing compares
            // them, so a key lifetime longer than the CA lifetime is accepted.
            this.CaExpireDays = CaExpireDays;
            this.KeyExpireDays = KeyExpireDays;
            // KeySize is not checked against any set of sizes.
            this.KeySize = KeySize;
            // The five subject strings are stored untrimmed. An empty string counts as a value,
            // not as unset, so ToJson writes it as "" and Equals does not match it with null.
            this.KeyCountry = KeyCountry;
            this.KeyProvince = KeyProvince;
            this.KeyCity = KeyCity;
            this.KeyEmail = KeyEmail;
            this.KeyOrg = KeyOrg;
        }
        
        /// <summary>
        /// Gets or Sets NetworkAddress
        /// </summary>
        [DataMember(Name="networkAddress", EmitDefaultValue=false)]
        public string NetworkAddress { get; set; }
        /// <summary>
        /// Gets or Sets NetworkMask
        /// </summary>
        [DataMember(Name="networkMask", EmitDefaultValue=false)]
        public string NetworkMask { get; set; }
        /// <summary>
        /// Gets or Sets UdpPort
        /// </summary>
        [DataMember(Name="udpPort", EmitDefaultValue=false)]
        public int? UdpPort { get; set; }
        /// <summary>
        /// Gets or Sets CaExpireDays
        /// </summary>
        [DataMember(Name="caExpireDays", EmitDefaultValue=false)]
        public int? CaExpireDays { get; set; }
        /// <summary>
        /// Gets or Sets KeyExpireDays
        /// </summary>
        [DataMember(Name="keyExpireDays", EmitDefaultValue=false)]
        public int? KeyExpireDays { get; set; }
        /// <summary>
        /// Gets or Sets KeySize
        /// </summary>
        [DataMember(Name="keySize", EmitDefaultValue=false)]
        public int? KeySize { get; set; }
        /// <summary>
        /// Gets or Sets KeyCountry
        /// </summary>
        [DataMember(Name="keyCountry", EmitDefaultValue=false)]
        public string KeyCountry { get; set; }
        /// <summary>
        /// Gets or Sets KeyProvince
        /// </summary>
        [DataMember(Name="keyProvince", EmitDefaultValue=false)]
        public string KeyProvince { get; set; }
        /// <summary>
        /// Gets or Sets KeyCity
        /// </summary>
        [DataMember(Name="keyCity", EmitDefaultValue=false)]
        public string KeyCity { get; set; }
        /// <summary>
        /// Gets or Sets KeyEmail
        /// </summary>
        [DataMember(Name="keyEmail", EmitDefaultValue=false)]
        public string KeyEmail { get; set; }
        /// <summary>
        /// Gets or Sets KeyOrg
        /// </summary>
        [DataMember(Name="keyOrg", EmitDefaultValue=false)]
        public string KeyOrg { get; set; }
        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            // Cipher is appended through Append(object), so the text shows the C# member name,
            // such as DESEDE3CBC, not the DES_EDE3_CBC that ToJson writes. Null fields append
            // nothing and leave the text after the colon empty.
            StringBuilder sb = new StringBuilder();
            sb.Append("class VpnConfiguration {\n");
            sb.Append("  NetworkAddress: ").Append(NetworkAddress).Append("\n");
            sb.Append("  NetworkMask: ").Append(NetworkMask).Append("\n");
            sb.Append("  UdpPort: ").Append(UdpPort).Append("\n");
            sb.Append("  Cipher: ").Append(Cipher).Append("\n");
            sb.Append("  CaExpireDays: ").Append(CaExpireDays).Append("\n");
            sb.Append("  KeyExpireDays: ").Append(KeyExpireDays).Append("\n");
            sb.Append("  KeySize: ").Append(KeySize).Append("\n");
            sb.Append("  KeyCountry: ").Append(KeyCountry).Append("\n");
            sb.Append("  KeyProvince: ").Append(KeyProvince).Append("\n");
            sb.Append("  KeyCity: ").Append(KeyCity).Append("\n");
            sb.Append("  KeyEmail: ").Append(KeyEmail).Append("\n");
            sb.Append("  KeyOrg: ").Append(KeyOrg).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the DataMember names (networkAddress, udpPort, cipher and so on) as keys and omits
        /// every null property because of EmitDefaultValue=false. The StringEnumConverter on
        /// CipherEnum writes the EnumMember text, so Cipher = BFCBC becomes "cipher": "BF_CBC".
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
            // A null argument, or an object of another type, becomes null through the as-cast, and
            // the result is false.
            return this.Equals(obj as VpnConfiguration);
        }

        /// <summary>
        /// Returns true if VpnConfiguration instances are equal
        /// </summary>
        /// <param name="other">Instance of VpnConfiguration to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(VpnConfiguration other)
        {
            // There is no reference shortcut, so comparing an instance with itself still checks
            // all twelve fields.
            if (other == null)
                return false;

            return 
                (
                    this.NetworkAddress == other.NetworkAddress ||
                    this.NetworkAddress != null &&
                    this.NetworkAddress.Equals(other.NetworkAddress)
                ) && 
                (
                    this.NetworkMask == other.NetworkMask ||
                    this.NetworkMask != null &&
                    this.NetworkMask.Equals(other.NetworkMask)
                ) && 
                (
                    this.UdpPort == other.UdpPort ||
                    this.UdpPort != null &&
                    this.UdpPort.Equals(other.UdpPort)
                ) && 
                (
                    this.Cipher == other.Cipher ||
                    this.Cipher != null &&
                    this.Cipher.Equals(other.Cipher)
                ) && 
                (
                    this.CaExpireDays == other.CaExpireDays ||
                    this.CaExpireDays != null &&
                    this.CaExpireDays.Equals(other.CaExpireDays)
                ) && 
                (
                    this.KeyExpireDays == other.KeyExpireDays ||
                    this.KeyExpireDays != null &&
                    this.KeyExpireDays.Equals(other.KeyExpireDays)
                ) && 
                (
                    this.KeySize == other.KeySize ||
                    this.KeySize != null &&
                    this.KeySize.Equals(other.KeySize)
                ) && 
                (
                    this.KeyCountry == other.KeyCountry ||
                    this.KeyCountry != null &&
                    this.KeyCountry.Equals(other.KeyCountry)
                ) && 
                (
                    this.KeyProvince == other.KeyProvince ||
                    this.KeyProvince != null &&
                    this.KeyProvince.Equals(other.KeyProvince)
                ) && 
                (
                    this.KeyCity == other.KeyCity ||
                    this.KeyCity != null &&
                    this.KeyCity.Equals(other.KeyCity)
                ) && 
                (
                    this.KeyEmail == other.KeyEmail ||
                    this.KeyEmail != null &&
                    this.KeyEmail.Equals(other.KeyEmail)
                ) && 
                (
                    this.KeyOrg == other.KeyOrg ||
                    this.KeyOrg != null &&
                    this.KeyOrg.Equals(other.KeyOrg)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // unchecked makes the repeated multiply by 59 wrap around on overflow instead of
            // throwing, however large the string hashes are.
            unchecked // Overflow is fine, just wrap
            {
                int hash = 41;
                // Fields are mixed in only when non-null, in declaration order. Example with only
                // UdpPort = 1000 set: 41*59 + 1000 = 3419. With KeySize = 2048 set as well, the
                // result is 3419*59 + 2048 = 203769.
                if (this.NetworkAddress != null)
                    hash = hash * 59 + this.NetworkAddress.GetHashCode();
                if (this.NetworkMask != null)
                    hash = hash * 59 + this.NetworkMask.GetHashCode();
                if (this.UdpPort != null)
                    hash = hash * 59 + this.UdpPort.GetHashCode();
                if (this.Cipher != null)
                    hash = hash * 59 + this.Cipher.GetHashCode();
                if (this.CaExpireDays != null)
                    hash = hash * 59 + this.CaExpireDays.GetHashCode();
                if (this.KeyExpireDays != null)
                    hash = hash * 59 + this.KeyExpireDays.GetHashCode();
                if (this.KeySize != null)
                    hash = hash * 59 + this.KeySize.GetHashCode();
                // The string fields contribute String.GetHashCode, which can differ between
                // processes. The result therefore suits in-memory sets and dictionaries, but
                // should not be stored or sent.
                if (this.KeyCountry != null)
                    hash = hash * 59 + this.KeyCountry.GetHashCode();
                if (this.KeyProvince != null)
                    hash = hash * 59 + this.KeyProvince.GetHashCode();
                if (this.KeyCity != null)
                    hash = hash * 59 + this.KeyCity.GetHashCode();
                if (this.KeyEmail != null)
                    hash = hash * 59 + this.KeyEmail.GetHashCode();
                if (this.KeyOrg != null)
                    hash = hash * 59 + this.KeyOrg.GetHashCode();
                // The setters are public, so editing a field after the object is used as a
                // dictionary key or set member changes this value, and the entry can no longer be
                // found.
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
            // Returns an empty sequence, so no address format, port range, key size or lifetime is
            // enforced through validation.
            yield break;
        }
    }

}
