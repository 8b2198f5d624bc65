/*
 * Remote connection set up from an address, a user name and a password, all passed as strings.
 * Create wraps the three managed strings and hands them to the native constructor in one call. The
 * static constructor registers the private handle constructor so that native handles of this type
 * come back as NMMAbisConnection. Each property reads or writes its value on the native object on
 * every access.
 */
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Client.Interop;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Media;
using static Neurotec.NTypes;

namespace Neurotec.Biometrics.Client
{
	public sealed class NMMAbisConnection : NRemoteBiometricConnection
	{
		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionTypeOf(
			[Out] out HNObject hValue);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionCreateN(
			HNString hAddress,
			HNString hUsername,
			HNString hPassword,
			[Out] out HNObject hConnection);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionGetAddress(
			HNObject hConnection,
			[Out] out HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionSetAddressN(
			HNObject hConnection,
			HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionGetUsername(
			HNObject hConnection,
			[Out] out HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionSetUsernameN(
			HNObject hConnection,
			HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionGetPassword(
			HNObject hConnection,
			[Out] out HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NMMAbisConnectionSetPasswordN(
			HNObject hConnection,
			HNString hValue);

		#endregion

		/// <summary>
		/// The three wrappers are nested using blocks, so they are disposed in reverse order once
		/// the handle is obtained. They are also disposed if NResult.Check fails.
		/// </summary>
		private static HNObject Create(string address, string username, string password)
		{
			using (var hAddress = new NStringWrapper(address))
			using (var hUsername = new NStringWrapper(username))
			using (var hPassword = new NStringWrapper(password))
			{
				HNObject hConnection;
				NResult.Check(NMMAbisConnectionCreateN((HNString)hAddress, (HNString)hUsername, (HNString)hPassword, out hConnection));
				return hConnection;
			}
		}

		#region Static properties

		static NMMAbisConnection()
		{
			NTypeMap.Add(NMMAbisConnectionTypeOf,
				typeof(NMMAbisConnection),
				h => new NMMAbisConnection(h));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NMMAbisConnectionTypeOf, true); }
		}

		#endregion

		#region Public constructors

		private NMMAbisConnection(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// The only public constructor, so all three values must be supplied at creation. The
		/// Address, Username and Password properties can change them later.
		/// </summary>
		public NMMAbisConnection(string address, string username, string password)
			: this(Create(address, username, password))
		{

		}

		#endregion

		#region Public properties

		public string Address
		{
			// The value is read from the native connection on every get; nothing is cached in
			// managed fields.
			get { return base.GetString(NMMAbisConnectionGetAddress); }
			set { base.SetString(NMMAbisConnectionSetAddressN, value); }
		}

		public string Username
		{
			get { return base.GetString(NMMAbisConnectionGetUsername); }
			set { base.SetString(NMMAbisConnectionSetUsernameN, value); }
		}

		public string Password
		{
			// Returned as an ordinary managed string through the same base helpers as the other
			// two properties.
			get { return base.GetString(NMMAbisConnectionGetPassword); }
			set { base.SetString(NMMAbisConnectionSetPasswordN, value); }
		}

		#endregion
	}
}
