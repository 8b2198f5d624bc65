/*
 * Base type for database-backed biometric connections. It has no public constructor, so instances
 * come from subclasses or from NTypeMap wrapping a native handle. The static constructor registers
 * the type with NSQLiteBiometricConnection as a related type.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;

namespace Neurotec.Biometrics.Client
{
	public class NDatabaseBiometricConnection : NBiometricConnection
	{
		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NDatabaseBiometricConnectionTypeOf(
			[Out] out HNObject hValue);

		#endregion

		#region Static properties

		static NDatabaseBiometricConnection()
		{
			NTypeMap.Add(NDatabaseBiometricConnectionTypeOf,
				typeof(NDatabaseBiometricConnection),
				h => new NDatabaseBiometricConnection(h),
				typeof(NSQLiteBiometricConnection));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NDatabaseBiometricConnectionTypeOf, true); }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Protected so that only subclasses and the registered factory lambda can wrap a handle.
		/// </summary>
		protected NDatabaseBiometricConnection(HNObject handle)
			: base(handle)
		{
		}

		#endregion
	}
}
