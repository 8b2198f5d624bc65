/*
 * Converts a cluster address between its managed form, NClusterAddress, and the native layout,
 * which holds a host string handle and two port integers. Create asks the native library to build
 * the native struct from the managed host, port and admin port. ToStruct reads the native struct
 * back into a managed value, and Dispose releases what Create built. Callers pair Create with
 * Dispose, as the connection's address constructor does in a try/finally.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.Media;
using static Neurotec.NTypes;

namespace Neurotec.Biometrics.Client.Interop
{
	public struct NClusterAddress_
	{
		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NClusterAddressCreateN(
			HNString hHost,
			int port,
			int adminPort,
			[Out] out NClusterAddress_ value);

		#endregion

		#region Public fields

		/// <summary>
		/// Raw native string handle for the host; ToStruct wraps it in HNString only to read its
		/// text.
		/// </summary>
		public nint hHost;
		public int port;
		public int adminPort;

		#endregion

		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NClusterAddressDispose(
			[In] ref NClusterAddress_ hValue);

		#endregion

		public static NClusterAddress ToStruct(ref NClusterAddress_ value)
		{
			return new NClusterAddress(new HNString(value.hHost, false).ToString(), value.port, value.adminPort);
		}

		public static void Create(NClusterAddress value, out NClusterAddress_ v)
		{
			// The host wrapper lives only until the native create call returns.
			using (var h = new NStringWrapper(value.Host))
			{
				NResult.Check(NClusterAddressCreateN((HNString)h, value.Port, value.AdminPort, out v));
			}
		}

		public static void Dispose(ref NClusterAddress_ value)
		{
			NResult.Check(NClusterAddressDispose(ref value));
		}
	}
}
