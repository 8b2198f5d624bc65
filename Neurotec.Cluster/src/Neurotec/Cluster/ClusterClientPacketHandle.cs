/*
 * Value-type wrapper around a native pointer; IsNull tests for IntPtr.Zero, and SetNull resets to
 * it.
 */
namespace Neurotec.Cluster
{
	internal struct ClusterClientPacketHandle
	{
		public System.IntPtr pointer;

		public bool IsNull
		{
			get
			{
				return (pointer == System.IntPtr.Zero);
			}
		}

		public void SetNull()
		{
			pointer = System.IntPtr.Zero;
		}
	}
}
