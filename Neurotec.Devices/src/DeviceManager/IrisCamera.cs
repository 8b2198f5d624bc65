/*
 * Wraps the native iris-camera API so managed code can start and stop capture, read the two iris
 * images and receive an event when irises are acquired. Each IrisCameraMan initializes the native
 * layer, joins a static list of live managers and exposes a collection of IrisCamera wrappers
 * built from native handles. One static callback delegate is registered per camera handle. When
 * native code reports an acquisition, the callback finds that camera in every listed manager and
 * raises IrisesAcquired, either directly or through the manager's SynchronizationContext.
 * StopCapturing and the callback share the isStopping flag and a per-camera lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec.Biometrics;
using Neurotec.Devices;
using Neurotec.Images;
using Neurotec.Media;
using Neurotec.Interop;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Neurotec.DeviceManager
{
	/// <summary><para>Module for capturing from iris camera.</para></summary>
	[Obsolete("Use Neurotec.Devices.NIrisScanner instead.")]
	public sealed class IrisCamera : NObject
	{
		#region Private fields

		/// <summary>
		/// Manager that created this camera; its SynchronizationContext decides how events are
		/// delivered. It is null after ResetOwner or Dispose.
		/// </summary>
		private IrisCameraMan owner;
		/// <summary>
		/// Set by StopCapturing before it tries the lock and cleared only when a stop succeeds;
		/// while set, the callback skips context delivery and StartCapturing throws.
		/// </summary>
		private bool isStopping;
		/// <summary>
		/// Held by the callback for the length of a Send and by StopCapturing around the native
		/// stop; both sides use TryEnter, so neither waits for the other.
		/// </summary>
		private object synInvokeLock;

		/// <summary>
		/// Held in a static field so the delegate handed to native code stays reachable for as long
		/// as it is registered.
		/// </summary>
		private static IrisCameraIrisesAcquiredCallback irisesAcquiredCallback = new IrisCameraIrisesAcquiredCallback(OnIrisesAcquired);

		#endregion

		#region Private Methods

		[DllImport("NDevices")]
		private static extern int IrisCameraTypeOf(out HNObject hValue);

		[DllImport("NDevices")]
		private static extern int IrisCameraGetDevice(HNObject hIrisCamera, out HNObject hDevice);

		[DllImport("NDevices")]
		private static extern int IrisCameraGetIdN(HNObject hCamera, out HNString hValue);

		[DllImport("NDevices")]
		private static extern int IrisCameraIsCapturing(HNObject hCamera, out bool value);

		[DllImport("NDevices")]
		private static extern int IrisCameraStartCapturing(HNObject hCamera);
		
		[DllImport("NDevices")]
		private static extern int IrisCameraSetIrisesAcquiredCallback(HNObject hCamera, IrisCameraIrisesAcquiredCallback pCallback, IntPtr pParam);

		[DllImport("NDevices")]
		private static extern int IrisCameraStopCapturing(HNObject hCamera);

		[DllImport("NDevices")]
		private static extern int IrisCameraGetImages(HNObject hCamera, out HNObject hLeftIris, out HNObject hRightIris);

		#endregion

		/// <summary>
		/// Native callback shared by every manager. It takes a snapshot of the managers under the
		/// manager list lock and dispatches after releasing it.
		/// </summary>
		private static void OnIrisesAcquired(IntPtr hCamera, IntPtr hLeftIris, IntPtr hRightIris, IntPtr pParam)
		{
			// One entry per listed manager: the native camera handle is resolved through each
			// manager's own collection, so every manager gets its own wrapper and context.
			List<KeyValuePair<IrisCamera, SynchronizationContext>> targets = new List<KeyValuePair<IrisCamera, SynchronizationContext>>();
			lock (IrisCameraMan.irisCameraMans)
			{
				foreach (IrisCameraMan irisCameraMan in IrisCameraMan.irisCameraMans)
				{
					IrisCamera camera = irisCameraMan.Cameras[hCamera];
					targets.Add(new KeyValuePair<IrisCamera, SynchronizationContext>(camera, camera.owner.SynchronizationContext));
				}
			}
			// The wrappers are disposed by the using blocks once all targets are handled, so the
			// images are usable only during the event.
			using (NGrayscaleImage leftIris = FromHandle<NGrayscaleImage>(hLeftIris, false, false))
			using (NGrayscaleImage rightIris = FromHandle<NGrayscaleImage>(hRightIris, false, false))
			{
				// A single args object is shared by every target.
				IrisCameraIrisesAcquiredEventArgs ea = new IrisCameraIrisesAcquiredEventArgs(leftIris, rightIris);
				foreach (KeyValuePair<IrisCamera, SynchronizationContext> target in targets)
				{
					IrisCamera camera = target.Key;
					// Without a context the event is raised on the thread that invoked the
					// callback. With one, delivery happens only if no stop is pending and the lock
					// is free; otherwise this acquisition is dropped for that camera.
					if (target.Value == null)
					{
						camera.OnIrisesAcquired(ea);
					}
					else if (!camera.isStopping && Monitor.TryEnter(camera.synInvokeLock))
					{
						try
						{
							// Send blocks until the handler returns on the context's thread, and
							// the lock stays held meanwhile. A StopCapturing call made from that
							// handler therefore fails TryEnter and returns false instead of
							// deadlocking.
							target.Value.Send(state =>
							{
								var parameters = (KeyValuePair<EventInvoker<IrisCameraIrisesAcquiredEventArgs>, IrisCameraIrisesAcquiredEventArgs>)state;
								parameters.Key(parameters.Value);
							}, 
							new KeyValuePair<EventInvoker<IrisCameraIrisesAcquiredEventArgs>, IrisCameraIrisesAcquiredEventArgs>(camera.OnIrisesAcquired, ea));
						}
						finally
						{
							Monitor.Exit(camera.synInvokeLock);
						}
					}
				}
			}
		}

		/// <summary>
		/// Registers the shared static delegate for one native camera handle; ResetEvents
		/// unregisters by passing null.
		/// </summary>
		internal static void SetEvents(HNObject handle)
		{
			IrisCameraSetIrisesAcquiredCallback(handle, irisesAcquiredCallback, IntPtr.Zero);
		}

		internal static void ResetEvents(HNObject handle)
		{
			IrisCameraSetIrisesAcquiredCallback(handle, null, IntPtr.Zero);
		}

		#region Public Static Properties

		public static NType NativeType { get { return GetObject<NType>(IrisCameraTypeOf, true); } }

		#endregion

		#region Constructors

		internal IrisCamera(HNObject handle, IrisCameraMan owner)
			: base(handle)
		{
			this.owner = owner;
			this.isStopping = false;
			this.synInvokeLock = new object();

			// The callback is registered only when the static manager list is empty at this point.
			if (IrisCameraMan.irisCameraMans.Count == 0)
			{
				SetEvents(handle);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Raises IrisesAcquired with this camera as sender; reached either directly from the
		/// static callback or through Send.
		/// </summary>
		private void OnIrisesAcquired(IrisCameraIrisesAcquiredEventArgs ea)
		{
			if (this.irisesAcquired != null)
			{
				this.irisesAcquired(this, ea);
			}
		}

		internal void ResetOwner()
		{
			this.owner = null;
		}

		#endregion

		#region Protected Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The callback is unregistered only when no manager is listed; GC.KeepAlive keeps
				// the owner reachable until this point.
				if (IrisCameraMan.irisCameraMans.Count == 0)
				{
					ResetEvents(this.SafeHandle);
				}
				GC.KeepAlive(this.owner);
			}

			this.owner = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Turns false once the owner is cleared by ResetOwner or Dispose.
		/// </summary>
		protected override bool IsOwned { get { return this.owner != null; } }

		#endregion

		#region Public Methods

		/// <summary>
		/// Throws while an earlier StopCapturing attempt is still pending.
		/// </summary>
		public void StartCapturing()
		{
			if (this.isStopping)
			{
				throw new InvalidOperationException("IrisCamera is stopping");
			}
			NResult.Check(IrisCameraStartCapturing(this.SafeHandle));
		}

		/// <summary>
		/// Returns false without stopping when the callback holds the lock. For example, if a stop
		/// is called from inside an event handler running under Send, TryEnter fails and the result
		/// is false. isStopping then stays true, so later context deliveries are skipped until a
		/// call succeeds. It also stays true if the native stop throws.
		/// </summary>
		public bool StopCapturing()
		{
			this.isStopping = true;
			if (Monitor.TryEnter(this.synInvokeLock))
			{
				try
				{
					NResult.Check(IrisCameraStopCapturing(this.SafeHandle));
					this.isStopping = false;
					return true;
				}
				finally
				{
					Monitor.Exit(this.synInvokeLock);
				}
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// If wrapping either handle fails, both native handles are disposed, both outputs are set
		/// to null, and the exception is rethrown.
		/// </summary>
		public void GetImages(out NImage leftIris, out NImage rightIris)
		{
			HNObject leftIrisObject, rightIrisObject;
			NResult.Check(IrisCameraGetImages(this.SafeHandle, out leftIrisObject, out rightIrisObject));
			try
			{
				leftIris = FromHandle<NImage>(leftIrisObject);
				rightIris = FromHandle<NImage>(rightIrisObject);
			}
			catch
			{
				((SafeHandle)leftIrisObject).Dispose();
				leftIris = null;
				((SafeHandle)rightIrisObject).Dispose();
				rightIris = null;
				throw;
			}
		}

		#endregion

		#region Public Properties

		public IrisCameraMan Owner { get { return owner; } }

		public NIrisScanner Device { get { return GetObject<NIrisScanner>(IrisCameraGetDevice, true); } }

		public string Id { get { return GetString(IrisCameraGetIdN); } }

		/// <summary>
		/// Queries the native layer on every read.
		/// </summary>
		public bool IsCapturing 
		{
			get 
			{
				bool result;
				NResult.Check(IrisCameraIsCapturing(this.SafeHandle, out result));
				return result;
			}
		}

		#endregion

		#region Public Events

		private IrisCameraIrisesAcquiredEventHandler irisesAcquired;
		/// <summary>
		/// Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
		/// calls do not lose handlers.
		/// </summary>
		public event IrisCameraIrisesAcquiredEventHandler IrisesAcquired
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { this.irisesAcquired += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { this.irisesAcquired -= value; }
		}

		#endregion

		#region Delegates

		/// <summary>
		/// Native callback signature; pParam is always registered as IntPtr.Zero.
		/// </summary>
		private delegate void IrisCameraIrisesAcquiredCallback(IntPtr hCamera, IntPtr hLeftIris, IntPtr hRightIris, IntPtr pParam);

		#endregion
	}

	/// <summary>
	/// Represents a manager for iris cameras.
	/// </summary>
	[Obsolete("Use Neurotec.Devices.NDeviceManager instead.")]
	public sealed class IrisCameraMan : NDisposable
	{
		#region Private fields

		private bool initialized;
		/// <summary>
		/// Static list of live managers. It also serves as the lock for native initialize and
		/// uninitialize and for the callback's snapshot.
		/// </summary>
		internal static List<IrisCameraMan> irisCameraMans = new List<IrisCameraMan>();
		/// <summary>
		/// May be null, in which case events are raised directly on the callback thread.
		/// </summary>
		private SynchronizationContext synchronizationContext;
		private IrisCameraCollection cameras;

		#endregion

		#region Private Methods

		[DllImport("NDevices")]
		private static extern int IrisCameraManTypeOf(out HNObject hValue);

		[DllImport("NDevices")]
		private static extern int IrisCameraManInitialize();

		[DllImport("NDevices")]
		private static extern void IrisCameraManUninitialize();
		
		[DllImport("NDevices")]
		private static extern int IrisCameraManGetDeviceManager(out HNObject hDeviceManager);

		[DllImport("NDevices")]
		private static extern int IrisCameraManGetCameraFromDevice(HNObject hDevice, out IntPtr hIrisCamera);
		
		#endregion

		#region Public Static Properties

		public static NType NativeType { get { return NObject.GetObject<NType>(IrisCameraManTypeOf, true); } }

		#endregion

		#region Constructors

		/// <summary>Initialize a new instance of the <see cref="IrisCameraMan" /> class.</summary>
		public IrisCameraMan()
			: this(SynchronizationContext.Current)
		{
		}

		/// <summary>
		/// Wraps the ISynchronizeInvoke as a context; passing null gives direct event raising.
		/// </summary>
		public IrisCameraMan(ISynchronizeInvoke synInvoke)
			: this(synInvoke == null ? null : new Neurotec.ComponentModel.SynchronizeInvokeSynchronizationContext(synInvoke))
		{  
		}

		/// <summary>Initialize a new instance of the <see cref="IrisCameraMan" /> class.</summary>
		/// <param name="synchronizationContext">The object that is used to post device events to a GUI thread.</param>
		public IrisCameraMan(SynchronizationContext synchronizationContext)
		{
			// Native initialization, collection creation and list registration happen under the
			// list lock. The manager is added only after initialization succeeds.
			lock (IrisCameraMan.irisCameraMans)
			{
				NResult.Check(IrisCameraManInitialize());
				this.initialized = true;
				this.synchronizationContext = synchronizationContext;
				this.cameras = new IrisCameraCollection(this);
				IrisCameraMan.irisCameraMans.Add(this);
			}
		}

		internal SynchronizationContext SynchronizationContext { get { return this.synchronizationContext; } }

		#endregion

		#region Protected Methods

		/// <summary>Releases all resources used by this <see cref="IrisCameraMan" />.</summary>
		/// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The finalizer path leaves the list alone and uninitializes only if the constructor
			// got past native initialization.
			if (disposing)
			{
				lock (IrisCameraMan.irisCameraMans)
				{
					// Removal happens before uninitialize under the lock, so later callbacks do not
					// pick up this manager once native cleanup starts.
					IrisCameraMan.irisCameraMans.Remove(this);
					IrisCameraManUninitialize();
				}
			}
			else if (initialized)
			{
				IrisCameraManUninitialize();
			}
			this.cameras = null;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Maps the device to its native camera handle, then resolves the wrapper through this
		/// manager's collection.
		/// </summary>
		public IrisCamera GetCameraFromDevice(NIrisScanner device)
		{
			IntPtr handle;
			NResult.Check(IrisCameraManGetCameraFromDevice(NObject.ToHandle(device), out handle));
			return cameras[handle];
		}

		#endregion

		#region Public Properties

		public Neurotec.Devices.NDeviceManager DeviceManager { get { return NObject.GetObject<Neurotec.Devices.NDeviceManager>(IrisCameraManGetDeviceManager, true); } }

		public IrisCameraCollection Cameras
		{
			get
			{
				this.Check();
				return this.cameras;
			}
		}

		[Obsolete("Use Cameras instead.")]
		public IrisCameraCollection IrisCameras { get { return Cameras; } }

		#endregion

		/// <summary>
		/// Builds the camera collection from native count and index functions, a wrapper factory,
		/// and an owner-reset function.
		/// </summary>
		public sealed class IrisCameraCollection : Neurotec.DeviceManager.ObjectModel.DeviceCollection<IrisCamera>
		{
			#region Functions

			/// <summary>
			/// Factory used by the collection; the owner argument is always the creating
			/// IrisCameraMan.
			/// </summary>
			private static IrisCamera IrisCameraFromHandle(HNObject handle, object owner)
			{
				return new IrisCamera(handle, (IrisCameraMan)owner);
			}

			private static void IrisCameraResetOwner(IrisCamera item)
			{
				item.ResetOwner();
			}

			#endregion

			internal IrisCameraCollection(IrisCameraMan owner) :
				base(owner, 
				IrisCameraManGetCameraCount, 
				IrisCameraManGetCamera, 
				IrisCameraFromHandle,
				IrisCameraResetOwner)
			{
			}

			[DllImport("NDevices")]
			private static extern int IrisCameraManGetCameraCount(out int value);

			[DllImport("NDevices")]
			private static extern int IrisCameraManGetCamera(int index, out IntPtr value);

			/// <summary>
			/// Linear search in enumeration order that returns the position of the first Id match
			/// or -1. For example, a match on the third camera returns 2.
			/// </summary>
			public int IndexOf(string id)
			{
				int result = 0;
				foreach (IrisCamera camera in this)
				{
					if (camera.Id == id)
					{
						return result;
					}
					result++;
				}

				return -1;
			}

			/// <summary>
			/// Returns the first camera whose Id matches, or null if none does.
			/// </summary>
			public IrisCamera this[string id]
			{
				get
				{
					foreach (IrisCamera camera in this)
					{
						if (camera.Id == id)
						{
							return camera;
						}
					}

					return null;
				}
			}
		}
	}

	/// <summary><para>Provides service information for the device manager.</para></summary>
	[Obsolete("Use Neurotec.Devices.NDevices instead.")]
	public static class NDeviceManager
	{
		/// <summary>
		/// Forwards to Neurotec.Devices.NDevices.GetInfo.
		/// </summary>
		public static NLibraryInfo GetInfo()
		{
			return Neurotec.Devices.NDevices.GetInfo();
		}
	}

	/// <summary>Represents the method that will handle the <see cref="IrisCamera.IrisesAcquired" /> event.</summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="ea">An <see cref="IrisCameraIrisesAcquiredEventArgs" /> that contains the event data.</param>
	public delegate void IrisCameraIrisesAcquiredEventHandler(object sender, IrisCameraIrisesAcquiredEventArgs ea);
}
