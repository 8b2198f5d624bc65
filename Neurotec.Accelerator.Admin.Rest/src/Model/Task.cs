using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Neurotec.Accelerator.Admin.Rest.Model
{
    /// <summary>
    /// A background job of the admin server. Every call that changes something returns one;
    /// the tasks API lists them and returns them by id. Not a System.Threading.Tasks.Task.
    /// </summary>
    [DataContract]
    public class Task
    {
        /// <summary>
        /// Defines Status
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum StatusEnum
        {
            [EnumMember(Value = "RUNNING")]
            RUNNING = 1,
            [EnumMember(Value = "FINISHED")]
            FINISHED = 2,
            [EnumMember(Value = "FAILED")]
            FAILED = 3
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Task" /> class.
        /// </summary>
        public Task(int? Id = null, int? UserId = null, string Username = null, string Description = null, DateTime? CreatedAt = null, DateTime? EndedAt = null, StatusEnum? Status = null)
        {
            this.Id = Id;
            this.UserId = UserId;
            this.Username = Username;
            this.Description = Description;
            this.CreatedAt = CreatedAt;
            this.EndedAt = EndedAt;
            this.Status = Status;
        }

        [DataMember(Name="id", EmitDefaultValue=false)]
        public int? Id { get; set; }

        [DataMember(Name="userId", EmitDefaultValue=false)]
        public int? UserId { get; set; }

        [DataMember(Name="username", EmitDefaultValue=false)]
        public string Username { get; set; }

        [DataMember(Name="description", EmitDefaultValue=false)]
        public string Description { get; set; }

        [DataMember(Name="createdAt", EmitDefaultValue=false)]
        public DateTime? CreatedAt { get; set; }

        [DataMember(Name="endedAt", EmitDefaultValue=false)]
        public DateTime? EndedAt { get; set; }

        [DataMember(Name="status", EmitDefaultValue=false)]
        public StatusEnum? Status { get; set; }
    }
}
