/*
 * Exposes a native biometric client to .NET through P/Invoke: capture of single biometrics or
 * whole subjects (sync or async), control of a running capture, device and database settings, and
 * a list of remote connections. Almost every member passes SafeHandle to a native function and
 * hands the int result code to NResult.Check. When native code returns a new object handle, the
 * wrapper is built with FromHandle, and the handle is disposed if that throws. The nested
 * RemoteConnectionCollection stores nothing itself and edits the native list held by its owning
 * client. A static constructor registers the class with NTypeMap so native handles of this type
 * can be wrapped as NBiometricClient.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Collections.ObjectModel;
using Neurotec.Devices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Client
{
	/// <summary>
	/// Sealed subclass of NBiometricEngine; its own state is the native handle held by the base and
	/// the remote-connection collection created in the private constructor.
	/// </summary>
	public sealed class NBiometricClient : NBiometricEngine
	{
		#region Public constants

		/// <summary>
		/// Library name used by every DllImport in this class, including those in the nested
		/// collection, which refer to it unqualified.
		/// </summary>
		public const string DllName = "NBiometricClient";

		#endregion

		#region Class RemoteConnectionCollection

		/// <summary>
		/// Collection view over the native client's remote connections. Each override forwards one
		/// NObjectCollection primitive to the matching native function, using the handle the base
		/// class supplies.
		/// </summary>
		public sealed class RemoteConnectionCollection : NObjectCollection<NRemoteBiometricConnection>
		{
			#region External functions

			[DllImport(DllName)]
			private static extern int NBiometricClientGetRemoteConnectionCount(HNObject hBiometricClient, out int value);

			[DllImport(DllName)]
			private static extern int NBiometricClientGetRemoteConnection(HNObject hBiometricClient, int index, out HNObject hValue);

			[DllImport(DllName)]
			private static extern int NBiometricClientGetRemoteConnections(HNObject hBiometricClient, out IntPtr arhValues, out int valueCount);

			[DllImport(DllName)]
			private static extern int NBiometricClientGetRemoteConnectionCapacity(HNObject hBiometricClient, out int value);

			[DllImport(DllName)]
			private static extern int NBiometricClientSetRemoteConnectionCapacity(HNObject hBiometricClient, int value);

			[DllImport(DllName)]
			private static extern int NBiometricClientSetRemoteConnection(HNObject hBiometricClient, int index, HNObject hValue);

			[DllImport(DllName)]
			private static extern int NBiometricClientAddRemoteConnection(HNObject hBiometricClient, HNObject hValue, out int index);

			[DllImport(DllName)]
			private static extern int NBiometricClientAddRemoteConnectionToClusterN(HNObject hBiometricClient, HNString hHost, int port, int adminPort, out HNObject hConnection);

			[DllImport(DllName)]
			private static extern int NBiometricClientInsertRemoteConnection(HNObject hBiometricClient, int index, HNObject hValue);

			[DllImport(DllName)]
			private static extern int NBiometricClientRemoveRemoteConnectionAt(HNObject hBiometricClient, int index);

			[DllImport(DllName)]
			private static extern int NBiometricClientClearRemoteConnections(HNObject hBiometricClient);

			#endregion

			#region Internal constructors

			/// <summary>
			/// The owner is passed to the base class as _owner, and AddToCluster uses
			/// _owner.SafeHandle. Every edit therefore lands in that client's native list.
			/// </summary>
			internal RemoteConnectionCollection(NBiometricClient owner) : base(owner)
			{
			}

			#endregion

			#region Public functions

			/// <summary>
			/// The host string is wrapped in an NStringWrapper only for the duration of the native
			/// call. Native code creates the cluster connection and adds it to the list. If
			/// wrapping the returned handle throws, the handle is disposed before the exception is
			/// rethrown, so no native reference is left unowned.
			/// </summary>
			public NClusterBiometricConnection AddToCluster(string host, int port, int adminPort)
			{
				using (var hHost = new NStringWrapper(host))
				{
					HNObject hValue;
					NResult.Check(NBiometricClientAddRemoteConnectionToClusterN(_owner.SafeHandle, hHost, port, adminPort, out hValue));

					try
					{
						return FromHandle<NClusterBiometricConnection>(hValue, true);
					}
					catch
					{
						hValue.Dispose();
						throw;
					}
				}
			}

			#endregion

			#region Protected members

			/// <summary>
			/// Indexed read of one connection. The handle parameter is the one the base class
			/// supplies, not read from _owner here.
			/// </summary>
			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NBiometricClientGetRemoteConnection(handle, index, out hValue);
			}

			/// <summary>
			/// Bulk read that fills an unmanaged array pointer and a count in one call. The base
			/// class may use it because SupportsGetAllOut returns true.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NBiometricClientGetRemoteConnections(handle, out arhValues, out valueCount);
			}

			protected override int SetNative(HNObject handle, int index, HNObject hValue)
			{
				return NBiometricClientSetRemoteConnection(handle, index, hValue);
			}

			/// <summary>
			/// Plain add is not offered and throws NotSupportedException. The native add reports
			/// the new index as an out value, so adds go through AddWithOutIndexNative instead.
			/// </summary>
			protected override int AddNative(HNObject handle, HNObject hValue)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// Native append; index receives the position the connection was stored at.
			/// </summary>
			protected override int AddWithOutIndexNative(HNObject handle, HNObject hValue, out int index)
			{
				return NBiometricClientAddRemoteConnection(handle, hValue, out index);
			}

			/// <summary>
			/// Inserts at the given index, shifting later entries as the native list defines.
			/// </summary>
			protected override int InsertNative(HNObject handle, int index, HNObject hValue)
			{
				return NBiometricClientInsertRemoteConnection(handle, index, hValue);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NBiometricClientGetRemoteConnectionCount(handle, out value);
			}

			protected override int GetCapacityNative(HNObject handle, out int value)
			{
				return NBiometricClientGetRemoteConnectionCapacity(handle, out value);
			}

			/// <summary>
			/// Capacity can be read and set independently of the count, mirroring the two native
			/// calls.
			/// </summary>
			protected override int SetCapacityNative(HNObject handle, int value)
			{
				return NBiometricClientSetRemoteConnectionCapacity(handle, value);
			}

			protected override int RemoveAtNative(HNObject handle, int index)
			{
				return NBiometricClientRemoveRemoteConnectionAt(handle, index);
			}

			protected override int ClearNative(HNObject handle)
			{
				return NBiometricClientClearRemoteConnections(handle);
			}

			#endregion

			#region Protected properties

			/// <summary>
			/// Tells the base class that GetAllOutNative is implemented, so all connections can be
			/// fetched in one native call.
			/// </summary>
			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			#endregion
		}

		#endregion

		#region External functions

		/// <summary>
		/// Every native function below returns an int result code. The wrappers pass that code to
		/// NResult.Check, and actual results come back through out parameters.
		/// </summary>
		[DllImport(DllName)]
		private static extern int NBiometricClientModuleOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientTypeOf(out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientCreate(out HNObject phBiometricClient);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetBiometricTypes(HNObject hBiometricClient, out NBiometricType pValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetBiometricTypes(HNObject hBiometricClient, NBiometricType value);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetUseDeviceManager(HNObject hBiometricClient, out bool value);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetUseDeviceManager(HNObject hBiometricClient, bool value);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetLocalOperations(HNObject hBiometricClient, out NBiometricOperations value);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetLocalOperations(HNObject hBiometricClient, NBiometricOperations value);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetDatabaseConnection(HNObject hBiometricClient, out HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetDatabaseConnection(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetDeviceManager(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetFaceCaptureDevice(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetFaceCaptureDevice(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetFingerScanner(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetFingerScanner(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetIrisScanner(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetIrisScanner(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetPalmScanner(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetPalmScanner(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetVoiceCaptureDevice(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetVoiceCaptureDevice(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetSignatureScanner(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetSignatureScanner(HNObject hBiometricClient, HNObject hValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetCurrentSubject(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientGetCurrentBiometric(HNObject hBiometricClient, out HNObject phValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetDatabaseConnectionToSQLiteN(HNObject hBiometricClient, HNString hFileName, out HNObject hConnection);

		[DllImport(DllName)]
		private static extern int NBiometricClientSetDatabaseConnectionToOdbcN(HNObject hBiometricClient, HNString hConnectionString, HNString hTableName, out HNObject hConnection);

		[DllImport(DllName)]
		private static extern int NBiometricClientCaptureBiometric(HNObject hBiometricClient, HNObject hBiometric, out NBiometricStatus pValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientCaptureBiometricAsync(HNObject hBiometricClient, HNObject hBiometric, out HNObject hAsyncOperation);

		[DllImport(DllName)]
		private static extern int NBiometricClientCapture(HNObject hBiometricClient, HNObject hSubject, out NBiometricStatus pValue);

		[DllImport(DllName)]
		private static extern int NBiometricClientCaptureAsync(HNObject hBiometricClient, HNObject hSubject, out HNObject hAsyncOperation);

		[DllImport(DllName)]
		private static extern int NBiometricClientCancel(HNObject hBiometricClient);

		[DllImport(DllName)]
		private static extern int NBiometricClientForceStart(HNObject hBiometricClient);

		[DllImport(DllName)]
		private static extern int NBiometricClientForce(HNObject hBiometricClient);

		[DllImport(DllName)]
		private static extern int NBiometricClientRepeat(HNObject hBiometricClient);

		[DllImport(DllName)]
		private static extern int NBiometricClientSkip(HNObject hBiometricClient);

		[DllImport(DllName)]
		private static extern int NBiometricClientAddCurrentBiometricCompleted(HNObject hBiometricClient, HNCallback hCallback);

		[DllImport(DllName)]
		private static extern int NBiometricClientRemoveCurrentBiometricCompleted(HNObject hBiometricClient, HNCallback hCallback);

		[DllImport(DllName)]
		private static extern int NBiometricClientAddCurrentSubjectCompleted(HNObject hBiometricClient, HNCallback hCallback);

		[DllImport(DllName)]
		private static extern int NBiometricClientRemoveCurrentSubjectCompleted(HNObject hBiometricClient, HNCallback hCallback);

		#endregion

		#region Private fields

		/// <summary>
		/// Created once in the private constructor and returned as-is by RemoteConnections, so
		/// callers share one collection object per client.
		/// </summary>
		private readonly RemoteConnectionCollection _remoteConnections;

		#endregion

		#region Static constructor

		/// <summary>
		/// Registers the native type getter, the managed type and a factory that wraps an existing
		/// handle through the private constructor. An array holding NBiometricConnection and
		/// NDeviceManager is passed as well.
		/// </summary>
		static NBiometricClient()
		{
			NTypeMap.Add(NBiometricClientTypeOf, typeof(NBiometricClient), handle => new NBiometricClient(handle),
				new Type[] { typeof(NBiometricConnection), typeof(NDeviceManager) });
		}

		#endregion

		#region Private static functions

		/// <summary>
		/// Creates a fresh native client. The result code goes through NResult.Check before the
		/// handle is returned, so the public constructor receives a handle only after that check.
		/// </summary>
		private static HNObject Create()
		{
			HNObject handle;
			NResult.Check(NBiometricClientCreate(out handle));
			return handle;
		}

		#endregion

		#region Public static properties

		/// <summary>
		/// Static lookups that take the native module and type objects from the module-of and
		/// type-of functions.
		/// </summary>
		public static NModule NativeModule
		{
			get
			{
				return NObject.GetObject<NModule>(NBiometricClientModuleOf, true);
			}
		}

		public static NType NativeType
		{
			get
			{
				return NObject.GetObject<NType>(NBiometricClientTypeOf, true);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Used both by the public constructor and by the NTypeMap factory. Either way, the
		/// remote-connection collection is bound to this instance right after the base stores the
		/// handle.
		/// </summary>
		private NBiometricClient(HNObject handle) : base(handle)
		{
			_remoteConnections = new RemoteConnectionCollection(this);
		}

		/// <summary>
		/// Chains to the private constructor with a newly created native client.
		/// </summary>
		public NBiometricClient() : this(Create())
		{
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Native code both creates the SQLite connection for the file and installs it as the
		/// database connection, then returns its handle. The wrapper is built from that handle, and
		/// the handle is disposed if wrapping throws.
		/// </summary>
		public NSQLiteBiometricConnection SetDatabaseConnectionToSQLite(string fileName)
		{
			using (var hFileName = new NStringWrapper(fileName))
			{
				HNObject hConnection;
				NResult.Check(NBiometricClientSetDatabaseConnectionToSQLiteN(SafeHandle, hFileName, out hConnection));

				try
				{
					return FromHandle<NSQLiteBiometricConnection>(hConnection, true);
				}
				catch
				{
					hConnection.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Same pattern as the SQLite variant, with two native strings. The using statements
		/// dispose them in reverse order once the call and wrapping finish.
		/// </summary>
		public NOdbcBiometricConnection SetDatabaseConnectionToOdbc(string connectionString, string tableName)
		{
			using (var hConnectionString = new NStringWrapper(connectionString))
			using (var hTableName = new NStringWrapper(tableName))
			{
				HNObject hConnection;
				NResult.Check(NBiometricClientSetDatabaseConnectionToOdbcN(SafeHandle, hConnectionString, hTableName, out hConnection));

				try
				{
					return FromHandle<NOdbcBiometricConnection>(hConnection, true);
				}
				catch
				{
					hConnection.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Captures biometrics asynchronously.
		/// </summary>
		/// <param name="biometric">
		/// Biometric to capture.
		/// </param>
		/// <returns>
		/// Handle to the biometric capture operation.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// biometric is null reference.
		/// </exception>
		public NAsyncOperation<NBiometricStatus> CaptureAsync(NBiometric biometric)
		{
			#region Argument validation

			// Checked before biometric.SafeHandle is read, so a null argument gives
			// ArgumentNullException rather than a NullReferenceException.
			if (biometric == null)
				throw new ArgumentNullException("biometric");

			#endregion

			HNObject asyncHandle;
			// Starts the native asynchronous capture. The status arrives later through the
			// returned operation object, not from this call.
			NResult.Check(NBiometricClientCaptureBiometricAsync(SafeHandle, biometric.SafeHandle, out asyncHandle));

			try
			{
				// If wrapping the async handle fails, the catch disposes it so the native
				// operation handle is not left without an owner.
				return NAsyncOperation<NBiometricStatus>.FromHandle(asyncHandle);
			}
			catch
			{
				asyncHandle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Synchronous counterpart: it returns the NBiometricStatus the native call writes to its
		/// out parameter.
		/// </summary>
		public NBiometricStatus Capture(NBiometric biometric)
		{
			#region Argument validation

			if (biometric == null)
				throw new ArgumentNullException("biometric");

			#endregion

			NBiometricStatus status;
			NResult.Check(NBiometricClientCaptureBiometric(SafeHandle, biometric.SafeHandle, out status));
			return status;
		}

		/// <summary>
		/// Captures subject asynchronously.
		/// </summary>
		/// <param name="subject">
		/// Subject to capture.
		/// </param>
		/// <returns>
		/// Handle to the subject capture operation.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// subject is null reference.
		/// </exception>
		public NAsyncOperation<NBiometricStatus> CaptureAsync(NSubject subject)
		{
			#region Argument validation

			if (subject == null)
				throw new ArgumentNullException("subject");

			#endregion

			HNObject asyncHandle;
			// Subject overload: it calls the subject capture function rather than the
			// single-biometric one, with the same handle wrapping and cleanup.
			NResult.Check(NBiometricClientCaptureAsync(SafeHandle, subject.SafeHandle, out asyncHandle));

			try
			{
				return NAsyncOperation<NBiometricStatus>.FromHandle(asyncHandle);
			}
			catch
			{
				asyncHandle.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Synchronous subject capture; it returns the status written by the native call.
		/// </summary>
		public NBiometricStatus Capture(NSubject subject)
		{
			#region Argument validation

			if (subject == null)
				throw new ArgumentNullException("subject");

			#endregion

			NBiometricStatus status;
			NResult.Check(NBiometricClientCapture(SafeHandle, subject.SafeHandle, out status));
			return status;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Cancels capturing of biometric or subject.
		/// </summary>
		public void Cancel()
		{
			// Only the client handle is passed, so it acts on whatever capture the native client
			// currently has.
			NResult.Check(NBiometricClientCancel(SafeHandle));
		}

		/// <summary>
		/// ForceStart and Force take no arguments beyond the client handle. Their effect is decided
		/// entirely in the native library.
		/// </summary>
		public void ForceStart()
		{
			NResult.Check(NBiometricClientForceStart(SafeHandle));
		}

		public void Force()
		{
			NResult.Check(NBiometricClientForce(SafeHandle));
		}

		/// <summary>
		/// Repeats capturing for current biometric.
		/// </summary>
		public void Repeat()
		{
			// Like Skip below, it targets the capture of the current biometric held by the native
			// client, not an argument.
			NResult.Check(NBiometricClientRepeat(SafeHandle));
		}

		/// <summary>
		/// Skips capturing for current biometric.
		/// </summary>
		public void Skip()
		{
			NResult.Check(NBiometricClientSkip(SafeHandle));
		}

		#endregion

		#region Public properties

		#region BiometricTypes

		/// <summary>
		/// Direct pass-through to the native getter and setter. Nothing is cached in managed code,
		/// so each read queries the native object.
		/// </summary>
		public NBiometricType BiometricTypes
		{
			get
			{
				NBiometricType value;
				NResult.Check(NBiometricClientGetBiometricTypes(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NBiometricClientSetBiometricTypes(SafeHandle, value));
			}
		}
		#endregion

		#region UseDeviceManager

		/// <summary>
		/// Pass-through boolean with no managed state.
		/// </summary>
		public bool UseDeviceManager
		{
			get
			{
				bool value;
				NResult.Check(NBiometricClientGetUseDeviceManager(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NBiometricClientSetUseDeviceManager(SafeHandle, value));
			}
		}
		#endregion

		#region LocalOperations

		/// <summary>
		/// Pass-through of the NBiometricOperations value held by the native client.
		/// </summary>
		public NBiometricOperations LocalOperations
		{
			get
			{
				NBiometricOperations value;
				NResult.Check(NBiometricClientGetLocalOperations(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NBiometricClientSetLocalOperations(SafeHandle, value));
			}
		}
		#endregion

		#region DatabaseConnection

		/// <summary>
		/// Uses the base class GetObject and SetObject helpers with the native getter and setter,
		/// unlike the device properties, whose setters call the native function directly.
		/// </summary>
		public NDatabaseBiometricConnection DatabaseConnection
		{
			get
			{
				return GetObject<NDatabaseBiometricConnection>(NBiometricClientGetDatabaseConnection, true);
			}
			set
			{
				SetObject(NBiometricClientSetDatabaseConnection, value);
			}
		}
		#endregion

		#region DeviceManager

		/// <summary>
		/// Read-only; the manager object comes from the native client and cannot be replaced here.
		/// </summary>
		public NDeviceManager DeviceManager
		{
			get
			{
				return GetObject<NDeviceManager>(NBiometricClientGetDeviceManager, true);
			}
		}
		#endregion

		#region FaceCaptureDevice

		/// <summary>
		/// The setter turns the device into a handle with NObject.ToHandle and checks the native
		/// result directly. The getter wraps whatever handle the native client holds.
		/// </summary>
		public NCamera FaceCaptureDevice
		{
			get
			{
				return GetObject<NCamera>(NBiometricClientGetFaceCaptureDevice, true);
			}
			set
			{
				NResult.Check(NBiometricClientSetFaceCaptureDevice(SafeHandle, NObject.ToHandle(value)));
			}
		}
		#endregion

		#region FingerScanner

		public NFScanner FingerScanner
		{
			get
			{
				return GetObject<NFScanner>(NBiometricClientGetFingerScanner, true);
			}
			set
			{
				NResult.Check(NBiometricClientSetFingerScanner(SafeHandle, NObject.ToHandle(value)));
			}
		}
		#endregion

		#region IrisScanner

		public NIrisScanner IrisScanner
		{
			get
			{
				return GetObject<NIrisScanner>(NBiometricClientGetIrisScanner, true);
			}
			set
			{
				NResult.Check(NBiometricClientSetIrisScanner(SafeHandle, NObject.ToHandle(value)));
			}
		}
		#endregion

		#region PalmScanner

		/// <summary>
		/// Typed as NFScanner like FingerScanner, but it reads and writes a separate native slot
		/// through the palm-scanner functions.
		/// </summary>
		public NFScanner PalmScanner
		{
			get
			{
				return GetObject<NFScanner>(NBiometricClientGetPalmScanner, true);
			}
			set
			{
				NResult.Check(NBiometricClientSetPalmScanner(SafeHandle, NObject.ToHandle(value)));
			}
		}
		#endregion

		#region VoiceCaptureDevice

		/// <summary>
		/// Same getter and setter pattern as the other device slots, for an NMicrophone.
		/// </summary>
		public NMicrophone VoiceCaptureDevice
		{
			get
			{
				return GetObject<NMicrophone>(NBiometricClientGetVoiceCaptureDevice, true);
			}
			set
			{
				NResult.Check(NBiometricClientSetVoiceCaptureDevice(SafeHandle, NObject.ToHandle(value)));
			}
		}
		#endregion

		#region SignatureScanner

		public NSignatureScanner SignatureScanner
		{
			get
			{
				return GetObject<NSignatureScanner>(NBiometricClientGetSignatureScanner, true);
			}
			set
			{
				NResult.Check(NBiometricClientSetSignatureScanner(SafeHandle, NObject.ToHandle(value)));
			}
		}
		#endregion

		#region CurrentSubject

		/// <summary>
		/// Read-only views of the subject and biometric the native client is currently working on.
		/// Each read wraps the handle anew.
		/// </summary>
		public NSubject CurrentSubject
		{
			get
			{
				return GetObject<NSubject>(NBiometricClientGetCurrentSubject, true);
			}
		}
		#endregion

		#region CurrentBiometric

		public NBiometric CurrentBiometric
		{
			get
			{
				return GetObject<NBiometric>(NBiometricClientGetCurrentBiometric, true);
			}
		}
		#endregion

		#region CurrentBiometricCompletedTimeout

		/// <summary>
		/// Unlike the properties above, this and CustomDataSchema go through the generic
		/// named-property mechanism. The string key must match the native property name exactly.
		/// </summary>
		public int CurrentBiometricCompletedTimeout
		{
			get
			{
				return GetProperty<int>("CurrentBiometricCompletedTimeout");
			}
			set
			{
				SetProperty("CurrentBiometricCompletedTimeout", value);
			}
		}
		#endregion

		#region CustomDataSchema

		/// <summary>
		/// Stored on the native side under the key "CustomDataSchema", read and written through the
		/// typed GetProperty and SetProperty helpers.
		/// </summary>
		public NBiographicDataSchema CustomDataSchema
		{
			get
			{
				return GetProperty<NBiographicDataSchema>("CustomDataSchema");
			}
			set
			{
				SetProperty("CustomDataSchema", value);
			}
		}
		#endregion

		#region RemoteConnections

		/// <summary>
		/// Returns the single collection created in the constructor; there is no setter.
		/// </summary>
		public RemoteConnectionCollection RemoteConnections
		{
			get { return _remoteConnections; }
		}
		#endregion

		#endregion

		#region Public properties

		/// <summary>
		/// The dotted key is passed as it stands to the named-property helpers. The setter is
		/// declared before the getter, which has no effect on behavior.
		/// </summary>
		public bool FingersCheckForDuplicatesWhenCapturing
		{
			set { SetProperty("Fingers.CheckForDuplicatesWhenCapturing", value); }
			get { return GetProperty<bool>("Fingers.CheckForDuplicatesWhenCapturing"); }
		}

		#endregion

		#region Public events

		/// <summary>
		/// Occurs on completion of capturing biometric.
		/// </summary>
		public event EventHandler<EventArgs> CurrentBiometricCompleted
		{
			// Each add builds a callback handle from the shared callback, this client and the
			// handler, registers it natively and disposes the managed handle once the call
			// returns.
			add
			{
				using (var hCallback = NTypes.CreateCallback(callback, this, value))
				{
					NResult.Check(NBiometricClientAddCurrentBiometricCompleted(SafeHandle, hCallback));
				}
			}
			remove
			{
				// Builds a fresh callback handle from the same arguments rather than reusing one
				// kept from add, then asks native code to unregister it.
				using (var hCallback = NTypes.CreateCallback(callback, this, value))
				{
					NResult.Check(NBiometricClientRemoveCurrentBiometricCompleted(SafeHandle, hCallback));
				}
			}
		}
		
		/// <summary>
		/// Occurs on completion of capturing subject.
		/// </summary>
		public event EventHandler<EventArgs> CurrentSubjectCompleted
		{
			add
			{
				// Same registration pattern as CurrentBiometricCompleted, bound to the
				// subject-completed native functions.
				using (var hCallback = NTypes.CreateCallback(callback, this, value))
				{
					NResult.Check(NBiometricClientAddCurrentSubjectCompleted(SafeHandle, hCallback));
				}
			}
			remove
			{
				// Removal again creates a new callback handle from the handler and disposes it
				// after the native call.
				using (var hCallback = NTypes.CreateCallback(callback, this, value))
				{
					NResult.Check(NBiometricClientRemoveCurrentSubjectCompleted(SafeHandle, hCallback));
				}
			}
		}
		#endregion
	}
}
