/*
 * A serializable value type holding a host, a port and an admin port, used as the managed form of
 * a cluster node address. Its static constructor registers it with NTypeMap together with the
 * native NClusterAddress_ layout and the native type query, so the interop layer can convert
 * between them. Its members only store and return fields.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Client.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Client
{
	[Serializable]
	public struct NClusterAddress
	{
		#region Private fields

		private string _host;
		private int _port;
		private int _adminPort;

		#endregion

		[DllImport("NBiometricClient")]
		private static extern int NClusterAddressTypeOf(
			[Out] out HNObject hValue);

		#region Static properties

		static NClusterAddress()
		{
			NTypeMap.AddDisposable(NClusterAddressTypeOf, typeof(NClusterAddress), typeof(NClusterAddress_), Array.Empty<Type>());
		}

		public static NType NativeType
		{
			// Queries the native type object through the TypeOf function on every read.
			get { return NObject.GetObject<NType>(NClusterAddressTypeOf, true); }
		}

		#endregion

		/// <summary>
		/// Values are stored as given: a null host or a negative port is not rejected here.
		/// </summary>
		public NClusterAddress(string host, int port, int adminPort)
		{
			this._host = host;
			this._port = port;
			this._adminPort = adminPort;
		}

		#region Public properties

		public string Host
		{
			get
			{
				return _host;
			}
			set
			{
				_host = value;
			}
		}

		public int Port
		{
			get
			{
				return _port;
			}
			set
			{
				_port = value;
			}
		}

		public int AdminPort
		{
			get
			{
				return _adminPort;
			}
			set
			{
				_adminPort = value;
			}
		}

		#endregion
	}
}
