/*
 * Holds constant product identity strings, taking company and version from NVersionInfo.
 */
using System;

static class NComponentInfo
{
	public const string Company = NVersionInfo.Company;
	public const string Name = "Briradex Media Processing";
	public const string Version = NVersionInfo.Version;
}
