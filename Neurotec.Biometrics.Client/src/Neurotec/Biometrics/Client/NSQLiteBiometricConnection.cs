/*
 * SQLite database connection identified by a file name. One constructor creates the native object
 * with no arguments. The other wraps the file name and passes it to the native constructor.
 * FileName reads and writes the value on the native object on every access, and the static
 * constructor registers a factory for native handles of this type.
 */
using System.Runtime.InteropServices;
using Neurotec.Interop;
using Neurotec.IO;
using Neurotec.Media;

namespace Neurotec.Biometrics.Client
{
	public sealed class NSQLiteBiometricConnection : NDatabaseBiometricConnection
	{
		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NSQLiteBiometricConnectionTypeOf(
			[Out] out HNObject hValue);

		[DllImport("NBiometricClient")]
		private static extern int NSQLiteBiometricConnectionCreate(
			[Out] out HNObject hConnection);

		[DllImport("NBiometricClient")]
		private static extern int NSQLiteBiometricConnectionCreateWithFileNameN(
			HNString hFileName,
			[Out] out HNObject hConnection);

		[DllImport("NBiometricClient")]
		private static extern int NSQLiteBiometricConnectionGetFileName(
			HNObject hConnection,
			[Out] out HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NSQLiteBiometricConnectionSetFileNameN(
			HNObject hConnection,
			HNString hValue);

		#endregion

		private static HNObject Create()
		{
			HNObject h;
			NResult.Check(NSQLiteBiometricConnectionCreate(out h));
			return h;
		}

		private static HNObject Create(string fileName)
		{
			// The file name wrapper is disposed when the using block ends, after the native call
			// has returned and whether or not the check fails.
			using (var hFileName = new NStringWrapper(fileName))
			{
				HNObject hConnection;
				NResult.Check(NSQLiteBiometricConnectionCreateWithFileNameN((HNString)hFileName, out hConnection));
				return hConnection;
			}
		}

		#region Static properties

		static NSQLiteBiometricConnection()
		{
			NTypeMap.Add(NSQLiteBiometricConnectionTypeOf,
				typeof(NSQLiteBiometricConnection),
				h => new NSQLiteBiometricConnection(h));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NSQLiteBiometricConnectionTypeOf, true); }
		}

		#endregion

		#region Public constructors

		private NSQLiteBiometricConnection(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Creates the connection without a file name argument; FileName can be set afterwards.
		/// </summary>
		public NSQLiteBiometricConnection()
			: this(Create())
		{

		}

		public NSQLiteBiometricConnection(string fileName)
			: this(Create(fileName))
		{

		}
		#endregion

		#region Public properties

		public string FileName
		{
			// Reads the current name from the native object on each get, so it reflects whichever
			// constructor or setter supplied it last.
			get { return base.GetString(NSQLiteBiometricConnectionGetFileName); }
			set { base.SetString(NSQLiteBiometricConnectionSetFileNameN, value); }
		}

		#endregion
	}
}
