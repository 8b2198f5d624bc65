/*
 * Holds assembly metadata (title, version and vendor strings) as compile-time constants in
 * internal static classes; there is no logic here. Variant is declared as a null string constant.
 */
using System;

internal static class NAssemblyInfo
{
    public const string TitleBase = "Briradex Cluster";
    public const string Variant = null;
    public const string VersionBuildRevision = "0.0";
    public const string CopyrightYears = "2017-2018";
}

internal static class NVersionInfo
{
    public const string Company = "Briradex";
    public const string DotNetVersion = "10.0.NET";
}

internal static class NComponentInfo
{
    public const string Company = "Briradex";
    public const string Name = "Briradex Cluster";
    public const string Version = "10.0";
}

#region Costura
internal class ProcessedByFody
{
    internal const string FodyVersion = "2.0.0";
    internal const string Costura = "1.6.2.0";
}
#endregion
