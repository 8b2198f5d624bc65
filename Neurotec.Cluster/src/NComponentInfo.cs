/*
 * Holds the component's company, product name and version as compile-time string constants.
 */
using System;

internal static class NComponentInfo
{
    public const string Company = "Briradex";
    public const string Name = "Briradex Cluster";
    public const string Version = "10.0";
}
