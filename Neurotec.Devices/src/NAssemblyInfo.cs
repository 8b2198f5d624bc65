using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitleAttribute("Briradex Devices")]
[assembly: AssemblyProductAttribute("Briradex NDevices")]
[assembly: AssemblyDescriptionAttribute("Management of devices from Briradex Biometric SDK")]
[assembly: AssemblyConfigurationAttribute("")]
[assembly: AssemblyCompanyAttribute("Briradex")]
[assembly: AssemblyCopyrightAttribute("Copyright (C) Briradex 2005-2026")]
[assembly: AssemblyVersionAttribute("2025.2.0.0")]
[assembly: AssemblyFileVersionAttribute("2025.2.0.0")]

[assembly: ComVisibleAttribute(false)]
[assembly: CLSCompliantAttribute(true)]

internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Devices";
	/// <summary>
	/// Null indicates that no variant name is set for this build.
	/// </summary>
	public const string Variant = null;
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2005-2026";
}

/// <summary>
/// Version holds only major.minor; the build and revision parts are kept separately in
/// VersionBuildRevision.
/// </summary>
internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Devices";
	public const string Version = "2025.2";
}

internal static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string DotNetVersion = "2025.2.NET";
}
