/// <summary>
/// Compile-time string constants for the company and a version string with a .NET suffix.
/// </summary>
internal static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string DotNetVersion = "2025.2.NET";
}
