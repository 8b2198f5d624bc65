/// <summary>
/// Library version info.
/// </summary>
[System.Runtime.CompilerServices.CompilerGenerated]
internal static class NVersionInfo
{
	/// <summary>Library company.</summary>
	public const string Company = "Briradex";
	/// <summary>Library version.</summary>
	public const string DotNetVersion = "2025.2.NET";
}
