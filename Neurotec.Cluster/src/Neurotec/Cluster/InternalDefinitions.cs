namespace Neurotec.Cluster
{
	/// <summary>
	/// Holds internal constant values.
	/// </summary>
	internal class InternalDefinitions
	{
		/// <summary>
		/// Defines library file name.
		/// </summary>
		// ReSharper disable InconsistentNaming
		internal const string DllName = "NCluster";
		// ReSharper restore InconsistentNaming
	}
}
