using System;

static class NVersionInfo
{
	public const string Company = "Briradex";
	public const string Version = "2025.2";
#if NEUROTEC_BIOMETRIC_SDK
	public const string DotNetVersion = "2025.2.NET";
#else
	public const string DotNetVersion = "2025.2.NET";
#endif
}
