using System.Runtime.CompilerServices;

internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Biometric Client";
	public const string Variant = null;
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2008-2026";
}
