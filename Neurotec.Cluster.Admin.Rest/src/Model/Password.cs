using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// A change of the "admin" user's password: the current one and the new one.
    /// </summary>
    [DataContract]
    public class Password
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Password" /> class.
        /// </summary>
        public Password(string CurrentPassword = null, string NewPassword = null)
        {
            this.CurrentPassword = CurrentPassword;
            this.NewPassword = NewPassword;
        }

        [DataMember(Name="currentPassword", EmitDefaultValue=false)]
        public string CurrentPassword { get; set; }

        [DataMember(Name="newPassword", EmitDefaultValue=false)]
        public string NewPassword { get; set; }
    }
}
