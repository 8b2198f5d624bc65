/*
 * Base type for remote connections. It adds only Operations, an NBiometricOperations value read
 * from and written to the native object on every access. The static constructor registers a
 * factory for handles of this type and lists NClusterBiometricConnection and NMMAbisConnection as
 * related types.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Media;

namespace Neurotec.Biometrics.Client
{
	public class NRemoteBiometricConnection : NBiometricConnection
	{
		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NRemoteBiometricConnectionTypeOf(
			[Out] out HNObject hValue);

		[DllImport("NBiometricClient")]
		private static extern int NRemoteBiometricConnectionGetOperations(
			HNObject hConnection,
			[Out] out NBiometricOperations value);

		[DllImport("NBiometricClient")]
		private static extern int NRemoteBiometricConnectionSetOperations(
			HNObject hConnection,
			NBiometricOperations value);

		#endregion

		#region Static properties

		static NRemoteBiometricConnection()
		{
			NTypeMap.Add(NRemoteBiometricConnectionTypeOf,
				typeof(NRemoteBiometricConnection),
				h => new NRemoteBiometricConnection(h),
				typeof(NClusterBiometricConnection), typeof(NMMAbisConnection));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NRemoteBiometricConnectionTypeOf, true); }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Protected so that only subclasses and the registered factory wrap handles; no public
		/// construction.
		/// </summary>
		protected NRemoteBiometricConnection(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public properties

		public NBiometricOperations Operations
		{
			get
			{
				NBiometricOperations value;
				// Each get is a native call on SafeHandle, with the status checked before the
				// value is returned.
				NResult.Check(NRemoteBiometricConnectionGetOperations(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NRemoteBiometricConnectionSetOperations(SafeHandle, value));
			}
		}

		#endregion
	}
}
