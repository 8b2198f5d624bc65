/*
 * Holds one native pointer in a value type, where IntPtr.Zero means null and SetNull clears it.
 */
namespace Neurotec.Cluster
{
	internal struct ClusterAdminPacketHandle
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
