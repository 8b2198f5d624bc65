using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// A configuration backup file to restore.
    /// </summary>
    [DataContract]
    public class ConfigurationBackup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationBackup" /> class.
        /// </summary>
        public ConfigurationBackup(FileWrapper File = null)
        {
            this.File = File;
        }

        [DataMember(Name="file", EmitDefaultValue=false)]
        public FileWrapper File { get; set; }
    }
}
