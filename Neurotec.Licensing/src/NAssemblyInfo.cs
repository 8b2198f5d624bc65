/// <summary>
/// Assembly info.
/// </summary>
[System.Runtime.CompilerServices.CompilerGenerated]
internal static class NAssemblyInfo
{
	/// <summary>Assembly title base.</summary>
	public const string TitleBase = "Briradex Licensing";
	/// <summary>Assembly variant.</summary>
	public const string Variant = null;
	/// <summary>Assembly version without build and revision.</summary>
	public const string VersionBuildRevision = "0.0";
	/// <summary>Copyright years.</summary>
	public const string CopyrightYears = "2007-2026";
}
