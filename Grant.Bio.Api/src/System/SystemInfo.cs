/*
 * Reports the product name and version as plain strings.
 */
namespace Grant.Bio.Api.System {
    public class SystemInfo {
        public string ProductName    { get; set; }
        public string ProductVersion { get; set; }
    }
}
