/// <summary>
/// Compile-time string constants giving the component's company, display name and release version.
/// </summary>
internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Biometric Client";
	public const string Version = "2025.2";
}
