using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// A configuration file prepared for the next start.
    /// </summary>
    [DataContract]
    public class PreparedConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PreparedConfiguration" /> class.
        /// </summary>
        public PreparedConfiguration(FileWrapper File = null)
        {
            this.File = File;
        }

        [DataMember(Name="file", EmitDefaultValue=false)]
        public FileWrapper File { get; set; }
    }
}
