using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// The number of templates managed by the cluster.
    /// </summary>
    [DataContract]
    public class TemplateCount
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateCount" /> class.
        /// </summary>
        public TemplateCount(int? Count = null)
        {
            this.Count = Count;
        }

        [DataMember(Name="count", EmitDefaultValue=false)]
        public int? Count { get; set; }
    }
}
