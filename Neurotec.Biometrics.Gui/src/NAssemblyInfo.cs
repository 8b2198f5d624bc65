using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Neurotec;

[assembly: AssemblyTitle(NAssemblyInfo.TitleBase + NAssemblyInfo.Variant)]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany(NComponentInfo.Company)]
[assembly: AssemblyProduct(NComponentInfo.Name + NAssemblyInfo.Variant)]
[assembly: AssemblyCopyright("Copyright © " + NAssemblyInfo.CopyrightYears + " " + NVersionInfo.Company)]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]
[assembly: CLSCompliant(false)]

[assembly: AssemblyVersion(NComponentInfo.Version + ".0")]
[assembly: AssemblyInformationalVersion(NAssemblyInfo.VersionBuildRevision)]
[assembly: AssemblyFileVersion(NAssemblyInfo.VersionBuildRevision)]

internal static class NComponentInfo
{
	public const string Company = "Briradex";
	public const string Name = "Briradex Biometrics";
	public const string Version = "2025.2";
}

internal static class NAssemblyInfo
{
	public const string TitleBase = "Briradex Biometrics";
	public const string Variant = null;
	public const string VersionBuildRevision = "0.0";
	public const string CopyrightYears = "2005-2026";
}

internal static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string DotNetVersion = NComponentInfo.Version + ".NET";
}
