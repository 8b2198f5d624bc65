using System;
using System.Runtime.Serialization;

namespace Neurotec.Cluster.Admin.Rest.Model
{
    /// <summary>
    /// One line of a server or node log.
    /// </summary>
    [DataContract]
    public class JournalEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalEntry" /> class.
        /// </summary>
        public JournalEntry(DateTime? Timestamp = null, string Message = null)
        {
            this.Timestamp = Timestamp;
            this.Message = Message;
        }

        [DataMember(Name="timestamp", EmitDefaultValue=false)]
        public DateTime? Timestamp { get; set; }

        [DataMember(Name="message", EmitDefaultValue=false)]
        public string Message { get; set; }
    }
}
