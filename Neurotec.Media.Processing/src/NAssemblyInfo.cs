static class NAssemblyInfo
{
	public const string TitleBase = NComponentInfo.Name;
#if MACCATALYST
	public const string Variant = "Mac Catalyst";
#elif MACOS
	public const string Variant = "macOS";
#elif IOS
	public const string Variant = "iOS";
#elif ANDROID
	public const string Variant = "Android";
#else
	public const string Variant = null;
#endif

	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2005-2026";
}
