internal static class NAssemblyInfo
{
	public const string TitleBase = "Neurotechnology Media .NET Framework 3.5 Extensions";
	public const string Variant = null;
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2013-2016";
}

internal static class NComponentInfo
{
	public const string Company = "Neurotechnology";
	public const string Name = "Neurotechnology Media";
	public const string Version = "9.0";
}

internal static class NVersionInfo
{
	public const string Company = "Neurotechnology";
	public const string DotNetVersion = "9.0.NET";
}
