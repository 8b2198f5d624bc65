/*
 * Managed wrappers over the native NDevices library: each class holds a native handle and forwards
 * property reads and actions to P/Invoke entry points, passing every returned result code through
 * NResult.Check. An NDeviceManager is created natively on construction and exposes its devices
 * through a read-only collection that fetches items from the native side on demand and can report
 * changes. Devices obtained by connecting, by index or by id come back wrapped as NDevice. Static
 * constructors register each wrapper type with NTypeMap along with a factory that builds the
 * wrapper from a handle. Native device callbacks are routed through one static delegate, which
 * raises the subscriber's EventHandler with an NDeviceManagerDeviceEventArgs.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Neurotec;
using Neurotec.Collections.ObjectModel;
using Neurotec.ComponentModel;
using Neurotec.Images;
using Neurotec.Plugins;
using Neurotec.Biometrics;
using Neurotec.Interop;
using Neurotec.Media;

namespace Neurotec.Devices
{
	/// <summary>
	/// Wraps a native device handle; apart from the Children collection wrapper, every property
	/// queries the native object again on each read, so values reflect the device's current state
	/// rather than a snapshot.
	/// </summary>
	public class NDevice : NObject
	{
		#region Private Fields

		/// <summary>
		/// Built once per instance and bound to this device, so all reads of Children share one
		/// wrapper that asks the native side for children when it is used.
		/// </summary>
		private readonly ChildCollection _children;

		#endregion

		#region Private methods

		/// <summary>
		/// Returns the native type descriptor for the NDeviceType enum rather than for the device
		/// class; NDeviceTypeNativeType exposes it.
		/// </summary>
		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceTypeTypeOf(out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceTypeOf(out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetPlugin(HNObject hDevice, out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetDeviceType(HNObject hDevice, out NDeviceType value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceIsAvailable(HNObject hDevice, out bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceIsPrivate(HNObject hDevice, out bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceIsDisconnectable(HNObject hDevice, out bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetParent(HNObject hDevice, out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetIdN(HNObject hDevice, out HNString hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetDisplayNameN(HNObject hDevice, out HNString hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetMakeN(HNObject hDevice, out HNString hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetModelN(HNObject hDevice, out HNString hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceGetSerialNumberN(HNObject hDevice, out HNString hValue);

		#endregion

		#region Static constructor

		static NDevice()
		{
			// The lambda is the factory used to build an NDevice from a raw handle; the
			// accompanying list of related types is passed to the map as given.
			NTypeMap.Add(new GetObjectPlain(NDeviceTypeOf), typeof(NDevice), new FromHandlePlain(h => new NDevice(h)),
				new Type[] { typeof(NCaptureDevice), typeof(NBiometricDevice), typeof(NDeviceManager), typeof(NPlugin) });
			// Registered without a factory, so this entry only associates the native type with the
			// managed NDeviceType enum.
			NTypeMap.Add(new GetObjectPlain(NDeviceTypeTypeOf), typeof(NDeviceType), new Type[0]);
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get { return GetObject<NType>(new GetObjectPlain(NDeviceTypeOf), true); }
		}

		public static NType NDeviceTypeNativeType
		{
			get { return GetObject<NType>(new GetObjectPlain(NDeviceTypeTypeOf), true); }
		}

		#endregion

		#region Internal constructors

		/// <summary>
		/// Internal, so outside code gets devices through the registered factory (FromHandle) or
		/// from manager calls, not by constructing one.
		/// </summary>
		internal NDevice(HNObject handle) : base(handle)
		{
			_children = new ChildCollection(this);
		}

		#endregion

		#region Public properties

		[System.ComponentModel.Browsable(false)]
		public new NDeviceManager Owner
		{
			// A plain cast: an owner of another type throws InvalidCastException, while a null
			// owner comes back as null.
			get { return (NDeviceManager)base.Owner; }
		}

		public NPlugin Plugin
		{
			get { return GetObject<NPlugin>(new GetObjectWithHandle(NDeviceGetPlugin), true); }
		}

		public NDeviceType DeviceType
		{
			get
			{
				NDeviceType value;
				// The out value is returned only after NResult.Check has handled the native result
				// code, so a failed call never yields the default value silently.
				NResult.Check(NDeviceGetDeviceType(SafeHandle, out value));
				return value;
			}
		}

		public bool IsAvailable
		{
			get
			{
				bool value;
				NResult.Check(NDeviceIsAvailable(SafeHandle, out value));
				return value;
			}
		}

		public bool IsPrivate
		{
			get
			{
				bool value;
				NResult.Check(NDeviceIsPrivate(SafeHandle, out value));
				return value;
			}
		}

		public bool IsDisconnectable
		{
			get
			{
				bool value;
				NResult.Check(NDeviceIsDisconnectable(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Fetched from the native object on every read; each read goes through GetObject instead
		/// of a cached field.
		/// </summary>
		public NDevice Parent
		{
			get { return GetObject<NDevice>(new GetObjectWithHandle(NDeviceGetParent), true); }
		}

		public string Id
		{
			// The N-suffixed native calls return an HNString handle, which GetString converts into
			// a managed string.
			get { return GetString(new GetStringWithHandleN(NDeviceGetIdN)); }
		}

		public string DisplayName
		{
			get { return GetString(new GetStringWithHandleN(NDeviceGetDisplayNameN)); }
		}

		public string Make
		{
			get { return GetString(new GetStringWithHandleN(NDeviceGetMakeN)); }
		}

		public string Model
		{
			get { return GetString(new GetStringWithHandleN(NDeviceGetModelN)); }
		}

		public string SerialNumber
		{
			get { return GetString(new GetStringWithHandleN(NDeviceGetSerialNumberN)); }
		}

		public ChildCollection Children
		{
			get { return _children; }
		}

		#endregion

		/// <summary>
		/// Read-only view of a device's children: the base class calls the three native overrides
		/// below, and because SupportsGetAllOut is true it may fetch every child in one
		/// NDeviceGetChildren call instead of indexing one at a time.
		/// </summary>
		public class ChildCollection : NObjectReadOnlyCollection<NDevice>
		{
			#region Public constructors

			internal ChildCollection(NDevice owner) : base(owner)
			{
			}

			#endregion

			#region Private methods

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceGetChildCount(HNObject hDevice, out int value);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceGetChild(HNObject hDevice, int index, out HNObject hValue);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceGetChildren(HNObject hDevice, out IntPtr arhValues, out int valueCount);

			#endregion

			#region Protected methods

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NDeviceGetChild(handle, index, out hValue);
			}

			/// <summary>
			/// The native side returns a pointer to an array of handles plus its length; the base
			/// class takes over releasing them.
			/// </summary>
			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NDeviceGetChildren(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NDeviceGetChildCount(handle, out value);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			#endregion
		}
	}
}

namespace Neurotec.Devices
{
	/// <summary>
	/// Carries the device that a manager callback refers to; built inside DeviceCallback for each
	/// native notification.
	/// </summary>
	[Serializable]
	public class NDeviceManagerDeviceEventArgs : EventArgs
	{
		#region Private Fields

		private readonly NDevice _device;

		#endregion

		#region Public constructors

		public NDeviceManagerDeviceEventArgs(NDevice device)
		{
			_device = device;
		}

		#endregion

		#region Public properties

		public NDevice Device { get { return _device; } }

		#endregion
	}

	/// <summary>
	/// Owns the native device manager: construction creates the native object, and the methods
	/// connect, disconnect and list devices through it. Settings such as DeviceTypes, AutoPlug and
	/// BiometricEngine are read and written straight on the native object.
	/// </summary>
	public sealed class NDeviceManager : NObject
	{
		#region Private Fields

		private readonly DeviceCollection _devices;

		#endregion

		#region Nested types and static fields

		/// <summary>
		/// Signature the native library uses for device notifications; arguments arrive as raw
		/// pointers and are resolved to managed objects in DeviceCallback.
		/// </summary>
		private delegate int NDeviceManagerDeviceCallback(IntPtr hDeviceManager, IntPtr hDevice, IntPtr pParam);

		// Kept in a static field so the delegate stays reachable while native code holds it.
		private static readonly NDeviceManagerDeviceCallback deviceCallback = DeviceCallback;

		#endregion

		#region Static constructor

		static NDeviceManager()
		{
			NTypeMap.Add(new GetObjectPlain(NDeviceManagerTypeOf), typeof(NDeviceManager), new FromHandlePlain(h => new NDeviceManager(h)),
				new Type[] { typeof(NDevice), typeof(NPluginManager), typeof(NBiometricEngine) });
			// Pairs the native callback type with EventHandler<NDeviceManagerDeviceEventArgs> and
			// the static thunk, which is why deviceCallback must already be initialized when this
			// static constructor runs.
			NTypeMap.Add(NDeviceManagerDeviceCallbackTypeOf, typeof(EventHandler<NDeviceManagerDeviceEventArgs>), deviceCallback);
		}

		#endregion

		#region Private constructors

		/// <summary>
		/// Shared by the type-map factory, which wraps existing handles, and the public
		/// constructor, which wraps a freshly created one.
		/// </summary>
		private NDeviceManager(HNObject handle) : base(handle)
		{
			_devices = new DeviceCollection(this);
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Create runs before the chained constructor, so a failed native creation throws before
		/// any wrapper or collection exists.
		/// </summary>
		public NDeviceManager() : this(Create())
		{
		}

		#endregion

		#region Private methods

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerDeviceCallbackTypeOf(out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerTypeOf(out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerGetPluginManager(out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerIsConnectToDeviceSupported(HNObject hPlugin, out bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerGetConnectToDeviceParameters(HNObject hPlugin, out IntPtr arhParameters, out int parameterCount);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerCreateEx(out HNObject hDeviceManager);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerInitialize(HNObject hDeviceManager);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerConnectToDevice(HNObject hDeviceManager, HNObject hPlugin, HNObject hParameters, out HNObject hDevice);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerConnectToDeviceWithStringN(HNObject hDeviceManager, HNString hPlugin, HNString hParameters, out HNObject hDevice);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerDisconnectFromDevice(HNObject hDeviceManager, HNObject hDevice);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerIsInitialized(HNObject hDeviceManager, out bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerGetDeviceTypes(HNObject hDeviceManager, out NDeviceType value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerSetDeviceTypes(HNObject hDeviceManager, NDeviceType value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerGetAutoPlug(HNObject hDeviceManager, out bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerSetAutoPlug(HNObject hDeviceManager, bool value);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerGetBiometricEngine(HNObject hDeviceManager, out HNObject hValue);

		[DllImport(NDevices.DllName)]
		private static extern
		int NDeviceManagerSetBiometricEngine(HNObject hDeviceManager, HNObject hValue);

		private static HNObject Create()
		{
			HNObject handle;
			NResult.Check(NDeviceManagerCreateEx(out handle));
			return handle;
		}

		/// <summary>
		/// Trampoline for native notifications: pParam resolves to the CallbackParam holding the
		/// subscriber's delegate, the manager wrapper is recovered from hDeviceManager, and the
		/// device handle is wrapped before the handler is invoked with the manager as sender.
		/// </summary>
		private static int DeviceCallback(IntPtr hDeviceManager, IntPtr hDevice, IntPtr pParam)
		{
			try
			{
				NTypes.CallbackParam p = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				NDeviceManager instance = (NDeviceManager)p.GetTarget<NDeviceManager>(hDeviceManager);
				NDeviceManagerDeviceEventArgs e = new NDeviceManagerDeviceEventArgs(FromHandle<NDevice>(hDevice, false, true));
				((EventHandler<NDeviceManagerDeviceEventArgs>)p.Delegate)(instance, e);
				// Zero reports success back to native code.
				return 0;
			}
			catch (Exception ex)
			{
				// Exceptions must not propagate into native code, so they are recorded through
				// NResult.SetLastError and its code is returned to the native caller instead.
				return NResult.SetLastError(ex);
			}
		}

		#endregion

		#region Public static methods

		/// <summary>
		/// Static because the query concerns a plugin, not a manager instance; a null plugin is
		/// rejected before any native call.
		/// </summary>
		public static bool IsConnectToDeviceSupported(NPlugin plugin)
		{
			if (plugin == null) throw new ArgumentNullException("plugin");
			bool value;
			NResult.Check(NDeviceManagerIsConnectToDeviceSupported(plugin.SafeHandle, out value));
			return value;
		}

		public static NParameterDescriptor[] GetConnectToDeviceParameters(NPlugin plugin)
		{
			if (plugin == null) throw new ArgumentNullException("plugin");
			IntPtr hParameters;
			int parameterCount;
			NResult.Check(NDeviceManagerGetConnectToDeviceParameters(plugin.SafeHandle, out hParameters, out parameterCount));
			try
			{
				// Once NObjectArray is built it owns the native handles; the locals are zeroed
				// right away so that if ToArray throws, the catch passes IntPtr.Zero and 0 rather
				// than handles the array already released on dispose.
				using (NObjectArray<NParameterDescriptor> parameters = new NObjectArray<NParameterDescriptor>(hParameters, parameterCount))
				{
					hParameters = IntPtr.Zero;
					parameterCount = 0;
					return parameters.ToArray();
				}
			}
			catch
			{
				// Reached with the original pointer and count only if constructing NObjectArray
				// failed; the handles are released before rethrowing.
				UnrefArray(hParameters, parameterCount);
				throw;
			}
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get { return GetObject<NType>(new GetObjectPlain(NDeviceManagerTypeOf), true); }
		}

		public static NType NDeviceManagerDeviceCallbackNativeType
		{
			get { return GetObject<NType>(new GetObjectPlain(NDeviceManagerDeviceCallbackTypeOf), true); }
		}

		public static NPluginManager PluginManager
		{
			// Static and handle-free: the native call takes no manager, so every manager reports
			// through the same call.
			get { return GetObject<NPluginManager>(new GetObjectPlain(NDeviceManagerGetPluginManager), true); }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Runs native initialization on this manager; IsInitialized reports the resulting state.
		/// </summary>
		public void Initialize()
		{
			NResult.Check(NDeviceManagerInitialize(SafeHandle));
		}

		public NDevice ConnectToDevice(NPlugin plugin, NPropertyBag parameters)
		{
			if (plugin == null) throw new ArgumentNullException("plugin");
			if (parameters == null) throw new ArgumentNullException("parameters");
			HNObject hDevice;
			NResult.Check(NDeviceManagerConnectToDevice(SafeHandle, plugin.SafeHandle, parameters.SafeHandle, out hDevice));
			try
			{
				// If wrapping the new handle throws, the catch disposes the raw handle so the
				// connected device's reference does not leak.
				return FromHandle<NDevice>(hDevice, true);
			}
			catch
			{
				hDevice.Dispose();
				throw;
			}
		}

		/// <summary>
		/// String form of ConnectToDevice: both strings are converted to native string handles that
		/// stay alive for the call and are disposed when the using blocks end. Unlike the overload
		/// above, it does no null checks of its own.
		/// </summary>
		public NDevice ConnectToDevice(string plugin, string parameters)
		{
			using (NStringWrapper pluginWrapper = new NStringWrapper(plugin))
			using (NStringWrapper parametersWrapper = new NStringWrapper(parameters))
			{
				HNObject hDevice;
				NResult.Check(NDeviceManagerConnectToDeviceWithStringN(SafeHandle, (HNString)pluginWrapper, (HNString)parametersWrapper, out hDevice));
				try
				{
					return FromHandle<NDevice>(hDevice, true);
				}
				catch
				{
					hDevice.Dispose();
					throw;
				}
			}
		}

		/// <summary>
		/// Rejects null before the native call.
		/// </summary>
		public void DisconnectFromDevice(NDevice device)
		{
			if (device == null) throw new ArgumentNullException("device");
			NResult.Check(NDeviceManagerDisconnectFromDevice(SafeHandle, device.SafeHandle));
		}

		#endregion

		#region Public properties

		public bool IsInitialized
		{
			get
			{
				bool value;
				NResult.Check(NDeviceManagerIsInitialized(SafeHandle, out value));
				return value;
			}
		}

		public NDeviceType DeviceTypes
		{
			get
			{
				NDeviceType value;
				NResult.Check(NDeviceManagerGetDeviceTypes(SafeHandle, out value));
				return value;
			}
			// The flag value is passed to native code unchanged; NResult.Check rejects what the
			// native side refuses.
			set
			{
				NResult.Check(NDeviceManagerSetDeviceTypes(SafeHandle, value));
			}
		}

		public bool AutoPlug
		{
			get
			{
				bool value;
				NResult.Check(NDeviceManagerGetAutoPlug(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NDeviceManagerSetAutoPlug(SafeHandle, value));
			}
		}

		public NBiometricEngine BiometricEngine
		{
			get { return GetObject<NBiometricEngine>(new GetObjectWithHandle(NDeviceManagerGetBiometricEngine), true); }
			// SetObject passes the engine's handle, or null, to the native setter.
			set { SetObject<NBiometricEngine>(new SetObjectWithHandle(NDeviceManagerSetBiometricEngine), value); }
		}

		public DeviceCollection Devices
		{
			get { return _devices; }
		}

		#endregion

		/// <summary>
		/// Live view of the manager's devices; in addition to the item accessors, it supports
		/// change notification by subscribing and unsubscribing native callbacks through the two
		/// CollectionChanged overrides.
		/// </summary>
		public sealed class DeviceCollection : NObjectReadOnlyCollection<NDevice>
		{
			#region Internal constructors

			internal DeviceCollection(NDeviceManager owner) : base(owner)
			{
			}

			#endregion

			#region Private methods

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceManagerGetDeviceCount(HNObject hDeviceManager, out int value);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceManagerGetDevice(HNObject hDeviceManager, int index, out HNObject hValue);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceManagerGetDevices(HNObject hDeviceManager, out IntPtr arhValues, out int valueCount);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceManagerGetDeviceByIdN(HNObject hDeviceManager, HNString hId, out HNObject hValue);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceManagerAddDevicesCollectionChanged(HNObject hDeviceManager, HNCallback hCallback);

			[DllImport(NDevices.DllName)]
			private static extern
			int NDeviceManagerRemoveDevicesCollectionChanged(HNObject hDeviceManager, HNCallback hCallback);

			#endregion

			#region Protected methods

			protected override Func<NObject, object> GetObjectToCollection()
			{
				// Maps an owning NObject back to its Devices collection; the cast assumes that
				// object is an NDeviceManager.
				return obj => ((NDeviceManager)obj).Devices;
			}

			protected override int GetNative(HNObject handle, int index, out HNObject hValue)
			{
				return NDeviceManagerGetDevice(handle, index, out hValue);
			}

			protected override int GetAllOutNative(HNObject handle, out IntPtr arhValues, out int valueCount)
			{
				return NDeviceManagerGetDevices(handle, out arhValues, out valueCount);
			}

			protected override int GetCountNative(HNObject handle, out int value)
			{
				return NDeviceManagerGetDeviceCount(handle, out value);
			}

			protected override int AddCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NDeviceManagerAddDevicesCollectionChanged(hObject, hCallback);
			}

			protected override int RemoveCollectionChangedNative(HNObject hObject, HNCallback hCallback)
			{
				return NDeviceManagerRemoveDevicesCollectionChanged(hObject, hCallback);
			}

			protected override bool SupportsGetAllOut
			{
				get { return true; }
			}

			protected override bool SupportsCollectionChanged
			{
				get { return true; }
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Looks up the device handle by id natively, then asks the base collection for that
			/// handle's position; the handle is disposed afterwards because it serves only as a
			/// search key. Contains treats -1 as absent.
			/// </summary>
			public int IndexOf(string id)
			{
				using (NStringWrapper idWrapper = new NStringWrapper(id))
				{
					HNObject hDevice;
					NResult.Check(NDeviceManagerGetDeviceByIdN(_owner.SafeHandle, (HNString)idWrapper, out hDevice));
					using (hDevice)
					{
						return base.IndexOf(hDevice);
					}
				}
			}

			/// <summary>
			/// True when IndexOf(id) returns anything other than -1.
			/// </summary>
			public bool Contains(string id)
			{
				return IndexOf(id) != -1;
			}

			/// <summary>
			/// Returns a new wrapper for the device found by id; if wrapping throws, the raw handle
			/// is disposed before rethrowing.
			/// </summary>
			public NDevice this[string id]
			{
				get
				{
					using (NStringWrapper idWrapper = new NStringWrapper(id))
					{
						HNObject hDevice;
						NResult.Check(NDeviceManagerGetDeviceByIdN(_owner.SafeHandle, (HNString)idWrapper, out hDevice));
						try
						{
							return FromHandle<NDevice>(hDevice, true);
						}
						catch
						{
							hDevice.Dispose();
							throw;
						}
					}
				}
			}

			#endregion
		}
	}
}

namespace Neurotec.Devices
{
	/// <summary>
	/// Holds the native library name used by every DllImport in these wrappers, plus module-level
	/// information.
	/// </summary>
	public static class NDevices
	{
		public const string DllName = "NDevices";

		[DllImport(NDevices.DllName)]
		private static extern
		int NDevicesModuleOf(out HNObject hValue);

		/// <summary>
		/// NLibraryInfo.Retrieve passes the pointer in for the native side to fill; CharSet.Auto
		/// picks the platform's default string encoding.
		/// </summary>
		[DllImport(NDevices.DllName, CharSet = CharSet.Auto)]
		private static extern
		int NDevicesGetInfo(IntPtr pValue);

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(NDevicesGetInfo);
		}

		public static NModule NativeModule
		{
			get { return NObject.GetObject<NModule>(new NObject.GetObjectPlain(NDevicesModuleOf), true); }
		}
	}
}

namespace Neurotec.Devices
{
	/// <summary>
	/// Adds only its own type registration and a private constructor; all scanner behavior comes
	/// from NFScanner.
	/// </summary>
	public sealed class NFingerScanner : NFScanner
	{
		[DllImport(NDevices.DllName)]
		private static extern
		int NFingerScannerTypeOf(out HNObject hValue);

		static NFingerScanner()
		{
			NTypeMap.Add(new GetObjectPlain(NFingerScannerTypeOf), typeof(NFingerScanner), new FromHandlePlain(h => new NFingerScanner(h)), new Type[0]);
		}

		/// <summary>
		/// Declared with new to hide the inherited NativeType, so NFingerScanner.NativeType returns
		/// the finger scanner's descriptor.
		/// </summary>
		public static new NType NativeType
		{
			get { return GetObject<NType>(new GetObjectPlain(NFingerScannerTypeOf), true); }
		}

		private NFingerScanner(HNObject handle) : base(handle)
		{
		}
	}
}

namespace Neurotec.Devices
{
	/// <summary>
	/// Data for a scanner preview: the image, a status, and the detected finger attributes.
	/// </summary>
	public class NFScannerPreviewEventArgs : EventArgs
	{
		#region Public constructors

		public NFScannerPreviewEventArgs(NImage image, NBiometricStatus status, IList<NFAttributes> objects)
		{
			Image = image;
			Status = status;
			Objects = objects;
		}

		/// <summary>
		/// Wraps the array in a ReadOnlyCollection, which is a view, not a copy: handlers cannot
		/// add or remove items, and a null array throws ArgumentNullException.
		/// </summary>
		public NFScannerPreviewEventArgs(NImage image, NBiometricStatus status, NFAttributes[] objects)
			: this(image, status, new ReadOnlyCollection<NFAttributes>(objects))
		{
		}

		#endregion

		#region Public properties

		public NImage Image { get; private set; }

		/// <summary>
		/// The only property with a public setter, so an event handler can replace the status
		/// value.
		/// </summary>
		public NBiometricStatus Status { get; set; }

		public IList<NFAttributes> Objects { get; private set; }

		#endregion
	}
}
