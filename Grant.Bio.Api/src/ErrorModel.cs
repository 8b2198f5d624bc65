/*
 * Error body whose code travels as a string under "code"; Code maps that string to ErrorCodes by
 * name, giving Unknown for null or unrecognised text.
 */
using Newtonsoft.Json;
using System;

namespace Grant.Bio.Api {
    public class ErrorModel {
        [JsonProperty("code")]
        public string CodeStr { get; set; }

        [JsonIgnore]
        public ErrorCodes Code {
            get {
                ErrorCodes parsed;
                return Enum.TryParse(CodeStr, out parsed) ? parsed : ErrorCodes.Unknown;
            }

            set {
                CodeStr = value.ToString();
            }
        }

        public string Message { get; set; }
    }
}
