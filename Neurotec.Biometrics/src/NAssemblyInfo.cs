using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyCompany(NComponentInfo.Company)]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright (C) Briradex " + NAssemblyInfo.CopyrightYears)]
[assembly: AssemblyDescription("")]
[assembly: AssemblyProduct("")]
[assembly: AssemblyTitle(NAssemblyInfo.TitleBase + NAssemblyInfo.Variant)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("98d7657c-5e87-40b1-9b05-d586653c16ed")]
[assembly: AssemblyVersion(NComponentInfo.Version + "." + NAssemblyInfo.VersionBuildRevision)]
[assembly: AssemblyFileVersion(NComponentInfo.Version + "." + NAssemblyInfo.VersionBuildRevision)]
#if NET30
[assembly: System.CLSCompliant(true)]
[assembly: AssemblyInformationalVersion(NVersionInfo.DotNetVersion)]
#endif

internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Biometrics";
	public const string Variant = null;
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2005-2026";
}

internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Biometrics";
	public const string Version = "2025.2";
}

internal static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string DotNetVersion = NComponentInfo.Version + ".NET";
}
