internal static class NAssemblyInfo
{
    public const string TitleBase = "Briradex Cluster Client";
    public const string Variant = null;
    public const string VersionBuildRevision = "0.0"; // numbers separated with dots
    public const string CopyrightYears = "2005-2018"; // not empty, if defined
}
