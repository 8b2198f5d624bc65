/// <summary>
/// Product title and version strings compiled in as constants.
/// </summary>
internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Core";

	/// <summary>
	/// A null Variant means no variant suffix applies.
	/// </summary>
	public const string Variant = null;

	public const string VersionBuildRevision = "0.0";

	public const string CopyrightYears = "2005-2026";
}

internal static class NComponentInfo
{
	public const string Company = "Briradex";

	public const string Name = "Briradex Core";

	public const string Version = "2025.2";
}

internal static class NVersionInfo
{
	public const string Company = "Briradex";

	public const string DotNetVersion = "2025.2.NET";
}
