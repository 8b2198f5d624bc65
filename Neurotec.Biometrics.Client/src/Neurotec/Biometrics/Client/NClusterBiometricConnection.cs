/*
 * Wraps a native remote connection to a cluster of server addresses. Each public constructor
 * builds the native handle through one of three static Create helpers: one with no arguments, one
 * from an NClusterAddress, and one from a host and ports. The private handle constructor then
 * wraps that handle and attaches an AddressCollection bound to this instance. Host, Port,
 * AdminPort and RetryCount call into native code on every get and set, with no managed cache. The
 * nested AddressCollection maps the generic collection operations onto native address-list calls
 * and converts each entry between NClusterAddress and NClusterAddress_.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Client.Interop;
using Neurotec.Collections.ObjectModel;
using Neurotec.Interop;
using static Neurotec.NTypes;

namespace Neurotec.Biometrics.Client
{
	public sealed class NClusterBiometricConnection : NRemoteBiometricConnection
	{
		#region Private fields

		/// <summary>
		/// Created once in the handle constructor and returned by Addresses for the life of the
		/// object. Its overrides all take a native handle and call the native address functions, so
		/// it keeps no managed list of its own.
		/// </summary>
		private readonly AddressCollection _addresses;

		#endregion

		#region Native methods

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionTypeOf(
			[Out] out HNObject hValue);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionCreate(
			[Out] out HNObject hConnection);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionCreateWithAddress(
			[In] ref NClusterAddress_ address,
			[Out] out HNObject hConnection);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionCreateWithHostN(
			HNString hHost,
			int port,
			int adminPort,
			[Out] out HNObject hConnection);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionGetHost(
			HNObject hConnection,
			[Out] out HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionSetHostN(
			HNObject hConnection,
			HNString hValue);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionGetPort(
			HNObject hConnection,
			[Out] out int value);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionSetPort(
			HNObject hConnection,
			int value);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionGetAdminPort(
			HNObject hConnection,
			[Out] out int value);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionSetAdminPort(
			HNObject hConnection,
			int value);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionGetRetryCount(
			HNObject hConnection,
			[Out] out int value);

		[DllImport("NBiometricClient")]
		private static extern int NClusterBiometricConnectionSetRetryCount(
			HNObject hConnection,
			int value);

		#endregion

		/// <summary>
		/// Asks the native library for a connection built without arguments; the status goes
		/// through NResult.Check before the handle is returned.
		/// </summary>
		private static HNObject Create()
		{
			HNObject h;
			NResult.Check(NClusterBiometricConnectionCreate(out h));
			return h;
		}

		/// <summary>
		/// The native address is temporary. It is built from the managed value, passed by reference
		/// to the native constructor, and disposed in finally. The native struct is therefore
		/// released both when creation succeeds and when the status check fails.
		/// </summary>
		private static HNObject Create(NClusterAddress address)
		{
			NClusterAddress_ nativeAddress;
			NClusterAddress_.Create(address, out nativeAddress);
			try
			{
				HNObject hConnection;
				NResult.Check(NClusterBiometricConnectionCreateWithAddress(ref nativeAddress, out hConnection));
				return hConnection;
			}
			finally
			{
				NClusterAddress_.Dispose(ref nativeAddress);
			}
		}

		/// <summary>
		/// Skips the intermediate struct and passes host and ports straight to the native
		/// constructor. The host wrapper is disposed when the using block ends, after the native
		/// call has returned.
		/// </summary>
		private static HNObject Create(string host, int port, int adminPort)
		{
			using (var hHost = new NStringWrapper(host))
			{
				HNObject hConnection;
				NResult.Check(NClusterBiometricConnectionCreateWithHostN((HNString)hHost, port, adminPort, out hConnection));
				return hConnection;
			}
		}

		#region Static properties

		/// <summary>
		/// Registers a factory so that native handles of this type are wrapped through the private
		/// handle constructor. NClusterAddress is listed as a related type.
		/// </summary>
		static NClusterBiometricConnection()
		{
			NTypeMap.Add(NClusterBiometricConnectionTypeOf,
				typeof(NClusterBiometricConnection),
				h => new NClusterBiometricConnection(h),
				typeof(NClusterAddress));
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(NClusterBiometricConnectionTypeOf, true); }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Every public constructor ends here. The address collection is attached only after
		/// base(handle) has taken the handle, so the collection always has an owner with a handle.
		/// </summary>
		private NClusterBiometricConnection(HNObject handle)
			: base(handle)
		{
			_addresses = new AddressCollection(this);
		}

		public NClusterBiometricConnection()
			: this(Create())
		{

		}

		public NClusterBiometricConnection(NClusterAddress address)
			: this(Create(address))
		{

		}

		public NClusterBiometricConnection(string host, int port, int adminPort)
			: this(Create(host, port, adminPort))
		{

		}

		#endregion

		#region Public properties

		public string Host
		{
			// Host, Port and AdminPort use their own native getters and setters, separate from the
			// Addresses list; nothing in this class keeps the two in step.
			get { return base.GetString(NClusterBiometricConnectionGetHost); }
			set { base.SetString(NClusterBiometricConnectionSetHostN, value); }
		}

		public int Port
		{
			get
			{
				int value;
				// Each read is a native call on SafeHandle, and the status is checked before the
				// value is returned.
				NResult.Check(NClusterBiometricConnectionGetPort(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NClusterBiometricConnectionSetPort(SafeHandle, value));
			}
		}

		public int AdminPort
		{
			get
			{
				int value;
				NResult.Check(NClusterBiometricConnectionGetAdminPort(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NClusterBiometricConnectionSetAdminPort(SafeHandle, value));
			}
		}

		/// <summary>
		/// Passed through unchanged; any limit on zero or negative retry counts is left to the
		/// native library.
		/// </summary>
		public int RetryCount
		{
			get
			{
				int value;
				NResult.Check(NClusterBiometricConnectionGetRetryCount(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NClusterBiometricConnectionSetRetryCount(SafeHandle, value));
			}
		}

		public AddressCollection Addresses
		{
			get { return _addresses; }
		}

		#endregion

		#region Public classes

		/// <summary>
		/// The base collection calls these hooks. The three delegate getters tell it how to turn
		/// native entries into managed values, how to build native entries from managed ones, and
		/// how to release them. The remaining overrides map each list operation to a native call on
		/// the owner's handle.
		/// </summary>
		public sealed class AddressCollection : DisposableStructCollection<NClusterAddress, NClusterAddress_>
		{
			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionGetAddressCount(
				HNObject hConnection,
				[Out] out int value);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionGetAddress(
				HNObject hConnection,
				int index, [Out] out NClusterAddress_ value);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionGetAddresses(
				HNObject hConnection,
				[Out] out nint arValues,
				[Out] out int valueCount);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionGetAddressCapacity(
				HNObject hConnection,
				[Out] out int value);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionSetAddressCapacity(
				HNObject hConnection,
				int value);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionSetAddress(
				HNObject hConnection,
				int index,
				[In] ref NClusterAddress_ value);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionAddAddress(
				HNObject hConnection,
				[In] ref NClusterAddress_ value,
				[Out] out int index);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionInsertAddress(
				HNObject hConnection,
				int index,
				[In] ref NClusterAddress_ value);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionRemoveAddressAt(
				HNObject hConnection,
				int index);

			[DllImport("NBiometricClient")]
			private static extern int NClusterBiometricConnectionClearAddresses(
				HNObject hConnection);

			internal AddressCollection(NClusterBiometricConnection owner)
				: base(owner)
			{
			}

			protected override NativeStructToStruct<NClusterAddress, NClusterAddress_> GetToStruct()
			{
				// Turns each native entry read from the list into an NClusterAddress value.
				return NClusterAddress_.ToStruct;
			}

			protected override CreateNativeStruct<NClusterAddress, NClusterAddress_> GetCreate()
			{
				// Builds a native entry from a managed address before it is handed to SetNative,
				// AddWithOutIndexNative or InsertNative.
				return NClusterAddress_.Create;
			}

			protected override DisposeNativeStruct<NClusterAddress_> GetDispose()
			{
				// Releases native entries built by Create, so their host string handles are freed.
				return NClusterAddress_.Dispose;
			}

			protected override int GetNative(HNObject handle, int index, out NClusterAddress_ value)
			{
				return NClusterBiometricConnectionGetAddress(handle, index, out value);
			}

			protected override int GetAllOutNative(HNObject handle, out nint arValues, out int valueCount)
			{
				// Reads the whole list in one call, returning a native array pointer and its
				// count; this is the bulk read the class declares as supported.
				return NClusterBiometricConnectionGetAddresses(handle, out arValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, ref NClusterAddress_ value)
			{
				return NClusterBiometricConnectionSetAddress(handle, index, ref value);
			}

			protected override int AddWithOutIndexNative(HNObject handle, ref NClusterAddress_ value, out int index)
			{
				// The native list reports the index it gave the new address; this is the only add
				// hook implemented, since AddNative throws.
				return NClusterBiometricConnectionAddAddress(handle, ref value, out index);
			}

			protected override int InsertNative(HNObject handle, int index, ref NClusterAddress_ value)
			{
				return NClusterBiometricConnectionInsertAddress(handle, index, ref value);
			}

			protected override int GetAllNative(HNObject handle, nint arValues, int valuesLength)
			{
				// Copying into a caller-supplied buffer is not provided; the bulk read goes
				// through GetAllOutNative instead.
				throw new NotSupportedException();
			}

			protected override int AddNative(HNObject handle, ref NClusterAddress_ value)
			{
				throw new NotSupportedException();
			}

			protected override int RemoveWithOutIndexNative(HNObject handle, ref NClusterAddress_ value, out int index)
			{
				// Removing by value is not provided; entries can be removed only by position
				// through RemoveAtNative, or all at once through ClearNative.
				throw new NotSupportedException();
			}

			protected override bool SupportsAddWithOutIndex
			{
				// True, matching AddWithOutIndexNative as the implemented add hook.
				get { return true; }
			}

			protected override bool SupportsGetAllOut
			{
				// True, matching GetAllOutNative as the implemented bulk read.
				get { return true; }
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NClusterBiometricConnectionGetAddressCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NClusterBiometricConnectionGetAddressCapacity(handle, out value);
			}

			protected override int SetCapacityNative(HNObject handle, int value)
			{
				// Capacity is forwarded as given; it is not checked against the current count
				// here.
				return NClusterBiometricConnectionSetAddressCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NClusterBiometricConnectionRemoveAddressAt(handle, index);
			}

			protected override int ClearNative(HNObject handle)
			{
				return NClusterBiometricConnectionClearAddresses(handle);
			}
		}

		#endregion
	}
}
