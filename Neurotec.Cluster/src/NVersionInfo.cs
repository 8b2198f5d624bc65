/*
 * Builds .NET version constants at compile time from the values in NComponentInfo.
 */
using System;

internal static class NVersionInfo
{
#pragma warning disable 0436 // The type name conflicts with the alias imported in another namespace
    public const string Company = NComponentInfo.Company;
    /// <summary>
    /// The suffix is appended directly to the version, so "10.0" yields "10.0.NET".
    /// </summary>
    public const string DotNetVersion = NComponentInfo.Version + ".NET";
#pragma warning restore 0436
}
