using System;

/// <summary>
/// Component info.
/// </summary>
[System.Runtime.CompilerServices.CompilerGenerated]
internal static class NComponentInfo
{
	/// <summary>Component company.</summary>
	public const string Company = "Briradex";
	/// <summary>Component name.</summary>
	public const string Name = "Briradex Licensing";
	/// <summary>Component version.</summary>
	public const string Version = "2025.2";
}
