/*
 * Bridges the native NDevices fingerprint scanner API to .NET events. Every FPScannerMan joins the
 * static fpScannerMans list under its lock. The first one registers the native scanner-added and
 * scanner-removed callbacks, and disposing the last one clears them. Each native callback is
 * fanned out to the matching FPScanner in every live manager's collection, and scanner events go
 * through that manager's SynchronizationContext when it has one. Per-scanner isStopping and
 * synInvokeLock keep StopCapturing from running while a Send to the context thread is under way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Interop;
using Neurotec.DeviceManager.ObjectModel;
using IntPtr = System.IntPtr;

namespace Neurotec.DeviceManager
{
	[System.Obsolete("Use Neurotec.Devices.NFScanner instead.")]
	public sealed class FPScanner : NObject
	{
		#region Fields

		/// <summary>
		/// Manager whose collection holds this wrapper. It supplies the SynchronizationContext for
		/// event delivery, is cleared by ResetOwner and Dispose, and decides IsOwned.
		/// </summary>
		private FPScannerMan owner;

		/// <summary>
		/// Set by StopCapturing before it tries the lock. While true, context-bound callbacks skip
		/// delivery and both Start methods throw.
		/// </summary>
		private bool isStopping;
		/// <summary>
		/// Held by a callback thread for the whole of one synchronous Send, and by StopCapturing
		/// while the native stop runs, so the two never overlap for one scanner.
		/// </summary>
		private object synInvokeLock;

		#endregion

		#region Methods

		[DllImport("NDevices")]
		private static extern int FPScannerTypeOf(out HNObject hValue);

		[DllImport("NDevices")]
		private static extern int FPScannerGetDevice(HNObject hScanner, out HNObject hDevice);

		[DllImport("NDevices")]
		private static extern int FPScannerGetIdN(HNObject hScanner, out HNString hValue);

		[DllImport("NDevices")]
		private static extern int FPScannerIsCapturing(HNObject hScanner, out bool value);

		private delegate void FPScannerCallback(IntPtr hScanner, IntPtr pParam);

		[DllImport("NDevices")]
		private static extern int FPScannerSetIsCapturingChangedCallback(HNObject hScanner, FPScannerCallback pCallback, IntPtr pParam);
		[DllImport("NDevices")]
		private static extern int FPScannerSetFingerPlacedCallback(HNObject hScanner, FPScannerCallback pCallback, IntPtr pParam);
		[DllImport("NDevices")]
		private static extern int FPScannerSetFingerRemovedCallback(HNObject hScanner, FPScannerCallback pCallback, IntPtr pParam);
		private delegate void FPScannerImageScannedCallback(IntPtr hScanner, IntPtr hImage, IntPtr pParam);

		[DllImport("NDevices")]
		private static extern int FPScannerSetImageScannedCallback(HNObject hScanner, FPScannerImageScannedCallback pCallback, IntPtr pParam);

		/// <summary>
		/// The delegates live in static fields so native code keeps calling valid function
		/// pointers, since a delegate referenced only by unmanaged code could be garbage collected.
		/// One set serves all handles because each handler finds its scanners by the hScanner
		/// argument, not by pParam.
		/// </summary>
		private static FPScannerCallback isCapturingChangedCallback = new FPScannerCallback(OnIsCapturingChanged);
		private static FPScannerCallback fingerPlacedCallback = new FPScannerCallback(OnFingerPlaced);
		private static FPScannerCallback fingerRemovedCallback = new FPScannerCallback(OnFingerRemoved);
		private static FPScannerImageScannedCallback imageScannedCallback = new FPScannerImageScannedCallback(OnImageScanned);

		/// <summary>
		/// Unlike the other three scanner callbacks, this one raises IsCapturingChanged directly on
		/// the native calling thread while holding the static manager lock. It uses no context
		/// switch and no isStopping check.
		/// </summary>
		private static void OnIsCapturingChanged(IntPtr hScanner, IntPtr pParam)
		{
			lock (FPScannerMan.fpScannerMans)
			{
				EventArgs ea = EventArgs.Empty;
				foreach (FPScannerMan fpScannerMan in FPScannerMan.fpScannerMans)
				{
					FPScanner scanner = fpScannerMan.Scanners[hScanner];
					scanner.OnIsCapturingChanged(ea);
				}
			}
		}

		/// <summary>
		/// Takes the scanner of every live manager for the native handle, with its owner's
		/// synchronization context, under the static manager lock. Delivery runs after the lock is
		/// released, so a Send that waits for the UI thread cannot block a manager being created
		/// or disposed there.
		/// </summary>
		private static List<KeyValuePair<FPScanner, SynchronizationContext>> GetTargets(IntPtr hScanner)
		{
			List<KeyValuePair<FPScanner, SynchronizationContext>> targets = new List<KeyValuePair<FPScanner, SynchronizationContext>>();
			lock (FPScannerMan.fpScannerMans)
			{
				foreach (FPScannerMan fpScannerMan in FPScannerMan.fpScannerMans)
				{
					FPScanner scanner = fpScannerMan.Scanners[hScanner];
					targets.Add(new KeyValuePair<FPScanner, SynchronizationContext>(scanner, scanner.owner.SynchronizationContext));
				}
			}
			return targets;
		}

		/// <summary>
		/// Runs on the thread native code uses for the callback. GetTargets supplies one scanner
		/// per live manager, and each one is handled independently.
		/// </summary>
		private static void OnFingerPlaced(IntPtr hScanner, IntPtr pParam)
		{
			EventArgs ea = EventArgs.Empty;
			foreach (KeyValuePair<FPScanner, SynchronizationContext> target in GetTargets(hScanner))
			{
				FPScanner scanner = target.Key;
				if (target.Value != null)
				{
					// TryEnter does not wait. When isStopping is set, or StopCapturing or another
					// delivery holds the lock, this event is skipped for that scanner rather than
					// queued.
					if (!scanner.isStopping && Monitor.TryEnter(scanner.synInvokeLock))
					{
						try
						{
							// Send blocks until the handler has run on the context thread, so the
							// lock is held for the handler's whole run. The invoker and its
							// argument travel as the state pair.
							target.Value.Send((state) =>
							{
								var pair = (KeyValuePair<EventInvoker<EventArgs>, EventArgs>)state;
								pair.Key(pair.Value);
							}, new KeyValuePair<EventInvoker<EventArgs>, EventArgs>(scanner.OnFingerPlaced, ea));
						}
						finally
						{
							Monitor.Exit(scanner.synInvokeLock);
						}
					}
				}
				else
				{
					// With no context the handler runs on the native callback thread, and neither
					// isStopping nor the lock applies.
					scanner.OnFingerPlaced(ea);
				}
			}
		}

		/// <summary>
		/// Same delivery path as OnFingerPlaced, raising FingerRemoved instead.
		/// </summary>
		private static void OnFingerRemoved(IntPtr hScanner, IntPtr pParam)
		{
			EventArgs ea = EventArgs.Empty;
			foreach (KeyValuePair<FPScanner, SynchronizationContext> target in GetTargets(hScanner))
			{
				FPScanner scanner = target.Key;
				if (target.Value != null)
				{
					if (!scanner.isStopping && Monitor.TryEnter(scanner.synInvokeLock))
					{
						try
						{
							target.Value.Send((state) =>
							{
								var pair = (KeyValuePair<EventInvoker<EventArgs>, EventArgs>)state;
								pair.Key(pair.Value);
							}, new KeyValuePair<EventInvoker<EventArgs>, EventArgs>(scanner.OnFingerRemoved, ea));
						}
						finally
						{
							Monitor.Exit(scanner.synInvokeLock);
						}
					}
				}
				else
				{
					scanner.OnFingerRemoved(ea);
				}
			}
		}

		/// <summary>
		/// The native image is wrapped once and shared by every target's event args.
		/// </summary>
		private static void OnImageScanned(IntPtr hScanner, IntPtr hImage, IntPtr pParam)
		{
			List<KeyValuePair<FPScanner, SynchronizationContext>> targets = GetTargets(hScanner);
			Neurotec.Images.NGrayscaleImage image = FromHandle<Neurotec.Images.NGrayscaleImage>(hImage, false, false);
			try
			{
				FPScannerImageScannedEventArgs ea = new FPScannerImageScannedEventArgs(image);
				foreach (KeyValuePair<FPScanner, SynchronizationContext> target in targets)
				{
					FPScanner scanner = target.Key;
					if (target.Value != null)
					{
						if (!scanner.isStopping && Monitor.TryEnter(scanner.synInvokeLock))
						{
							try
							{
								target.Value.Send((state) =>
								{
									var pair = (KeyValuePair<EventInvoker<FPScannerImageScannedEventArgs>, FPScannerImageScannedEventArgs>)state;
									pair.Key(pair.Value);
								}, new KeyValuePair<EventInvoker<FPScannerImageScannedEventArgs>, FPScannerImageScannedEventArgs>(scanner.OnImageScanned, ea));
							}
							finally
							{
								Monitor.Exit(scanner.synInvokeLock);
							}
						}
					}
					else
					{
						scanner.OnImageScanned(ea);
					}
				}
			}
			finally
			{
				// Disposed only after every target's handler has returned, because each Send is
				// synchronous. Handlers must copy what they need from the image rather than keep
				// it.
				if (image != null) image.Dispose();
			}
		}

		/// <summary>
		/// Points all four native scanner callbacks at the static delegates. IntPtr.Zero is passed
		/// as pParam since the handlers ignore it.
		/// </summary>
		internal static void SetEvents(HNObject handle)
		{
			FPScannerSetIsCapturingChangedCallback(handle, isCapturingChangedCallback, IntPtr.Zero);
			FPScannerSetFingerPlacedCallback(handle, fingerPlacedCallback, IntPtr.Zero);
			FPScannerSetFingerRemovedCallback(handle, fingerRemovedCallback, IntPtr.Zero);
			FPScannerSetImageScannedCallback(handle, imageScannedCallback, IntPtr.Zero);
		}

		/// <summary>
		/// Passing null clears each native callback for the handle.
		/// </summary>
		internal static void ResetEvents(HNObject handle)
		{
			FPScannerSetIsCapturingChangedCallback(handle, null, IntPtr.Zero);
			FPScannerSetFingerPlacedCallback(handle, null, IntPtr.Zero);
			FPScannerSetFingerRemovedCallback(handle, null, IntPtr.Zero);
			FPScannerSetImageScannedCallback(handle, null, IntPtr.Zero);
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(FPScannerTypeOf, true); }
		}

		#endregion

		#region Construction

		internal FPScanner(HNObject handle, FPScannerMan owner) : base(handle)
		{
			this.owner = owner;
			this.isStopping = false;
			this.synInvokeLock = new object();
			// Callbacks are set here only while the static manager list is empty, so wrappers
			// built for later managers do not register them again for the same handle.
			// OnScannerAdded sets them for scanners reported after that.
			if (FPScannerMan.fpScannerMans.Count == 0) SetEvents(handle);
		}

		private void OnIsCapturingChanged(EventArgs ea)
		{
			if (IsCapturingChanged != null) IsCapturingChanged(this, ea);
		}

		private void OnFingerPlaced(EventArgs ea)
		{
			if (FingerPlaced != null) FingerPlaced(this, ea);
		}

		private void OnFingerRemoved(EventArgs ea)
		{
			if (FingerRemoved != null) FingerRemoved(this, ea);
		}

		private void OnImageScanned(FPScannerImageScannedEventArgs ea)
		{
			if (ImageScanned != null) ImageScanned(this, ea);
		}

		/// <summary>
		/// Detaches the wrapper from its manager before disposal, which makes IsOwned false.
		/// </summary>
		internal void ResetOwner()
		{
			owner = null;
		}

		/// <summary>
		/// The native callbacks are cleared only once no manager is left in the static list,
		/// because other managers' wrappers for the same handle still rely on them. GC.KeepAlive
		/// keeps the owner reachable up to this point.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FPScannerMan.fpScannerMans.Count == 0) ResetEvents(SafeHandle);
				GC.KeepAlive(owner);
			}
			// Cleared on both the disposing and finalizer paths, before the base dispose runs.
			owner = null;
			base.Dispose(disposing);
		}

		protected override bool IsOwned
		{
			get
			{
				return owner != null;
			}
		}

		#endregion

		#region Public methods

		[DllImport("NDevices")]
		private static extern int FPScannerStartCapturing(HNObject hScanner);

		/// <summary>
		/// Throws while isStopping is set, that is, after a StopCapturing that could not take the
		/// lock or whose native call failed.
		/// </summary>
		public void StartCapturing()
		{
			if (isStopping) throw new InvalidOperationException("FPScanner is stopping");
			NResult.Check(FPScannerStartCapturing(SafeHandle));
		}

		[DllImport("NDevices")]
		private static extern int FPScannerStartCapturingForOneImage(HNObject hScanner);

		public void StartCapturingForOneImage()
		{
			if (isStopping) throw new InvalidOperationException("FPScanner is stopping");
			NResult.Check(FPScannerStartCapturingForOneImage(SafeHandle));
		}

		[DllImport("NDevices")]
		private static extern int FPScannerStopCapturing(HNObject hScanner);

		/// <summary>
		/// Returns false without stopping when a delivery currently holds synInvokeLock, and the
		/// caller may retry. isStopping then stays true, so context deliveries are skipped and the
		/// Start methods throw until a later call succeeds.
		/// </summary>
		public bool StopCapturing()
		{
			// Set before TryEnter so that callbacks which have not yet taken the lock skip
			// delivery and let this call get it.
			isStopping = true;
			if (Monitor.TryEnter(synInvokeLock))
			{
				try
				{
					// If NResult.Check throws, isStopping is left true.
					NResult.Check(FPScannerStopCapturing(SafeHandle));
					isStopping = false;
					return true;
				}
				finally
				{
					Monitor.Exit(synInvokeLock);
				}
			}
			else
			{
				return false;
			}
		}

		#endregion

		#region Public properties

		public FPScannerMan Owner
		{
			get { return owner; }
		}

		public Neurotec.Devices.NFScanner Device
		{
			get { return GetObject<Neurotec.Devices.NFScanner>(FPScannerGetDevice, true); }
		}

		public string Id
		{
			get { return GetString(FPScannerGetIdN); }
		}

		public bool IsCapturing
		{
			get
			{
				bool value;
				NResult.Check(FPScannerIsCapturing(SafeHandle, out value));
				return value;
			}
		}

		#endregion

		#region Events

		public event EventHandler IsCapturingChanged;

		public event EventHandler FingerPlaced;

		public event EventHandler FingerRemoved;

		public event FPScannerImageScannedEventHandler ImageScanned;

		#endregion
	}

	#region FPScannerMan
	/// <summary>
	/// Event data for ScannerAdded and ScannerRemoved, carrying the receiving manager's own wrapper
	/// for the affected scanner.
	/// </summary>
	[Serializable]
	public class FPScannerManScannerEventArgs : EventArgs
	{
		#region Fields

		private FPScanner scanner;

		#endregion

		#region Construction

		public FPScannerManScannerEventArgs(FPScanner scanner)
		{
			this.scanner = scanner;
		}

		#endregion

		#region Public properties

		public FPScanner Scanner
		{
			get { return scanner; }
		}

		#endregion
	}

	/// <summary>
	/// Each instance initializes the native manager once in its constructor and uninitializes it
	/// once in Dispose. Instances share the static list and the native add/remove callbacks.
	/// </summary>
	[System.Obsolete("Use Neurotec.Devices.NDeviceManager instead.")]
	public sealed class FPScannerMan : NDisposable
	{
		#region Fields

		private bool initialized;
		/// <summary>
		/// Context used for delivering events. A null value makes scanner events run on the native
		/// callback thread.
		/// </summary>
		private SynchronizationContext synchronizationContext;
		/// <summary>
		/// Set to null by Dispose.
		/// </summary>
		private FPScannerCollection scanners;

		#endregion

		#region Methods

		[DllImport("NDevices")]
		private static extern int FPScannerManTypeOf(out HNObject hValue);

		[DllImport("NDevices")]
		private static extern int FPScannerManGetAvailableModulesN(out HNString hValue);

		public static string GetAvailableModules()
		{
			return NObject.GetString(FPScannerManGetAvailableModulesN);
		}

		[DllImport("NDevices")]
		private static extern int FPScannerManInitializeWithModulesN(HNString hModules);

		[DllImport("NDevices")]
		private static extern int FPScannerManInitialize();

		[DllImport("NDevices")]
		private static extern void FPScannerManUninitialize();

		[DllImport("NDevices")]
		private static extern int FPScannerManGetDeviceManager(out HNObject hDeviceManager);

		[DllImport("NDevices")]
		private static extern int FPScannerManGetScannerFromDevice(HNObject hDevice, out IntPtr hScanner);

		private delegate void FPScannerManScannerCallback(IntPtr hScanner, IntPtr pParam);

		[DllImport("NDevices")]
		private static extern int FPScannerManSetScannerAddedCallbackEx(FPScannerManScannerCallback pCallback, IntPtr pParam);

		[DllImport("NDevices")]
		private static extern int FPScannerManSetScannerRemovedCallbackEx(FPScannerManScannerCallback pCallback, IntPtr pParam);

		private static FPScannerManScannerCallback scannerAddedCallback = new FPScannerManScannerCallback(OnScannerAdded);
		private static FPScannerManScannerCallback scannerRemovedCallback = new FPScannerManScannerCallback(OnScannerRemoved);

		/// <summary>
		/// Holds every live manager, guarded by locking the list itself. Constructors, Dispose and
		/// all native callbacks take this lock.
		/// </summary>
		internal static List<FPScannerMan> fpScannerMans = new List<FPScannerMan>();

		/// <summary>
		/// Sets the scanner's callbacks first, then adds a wrapper to every manager's collection
		/// before raising any ScannerAdded. This way each handler already sees the new scanner in
		/// all collections. The events are raised while the static lock is still held.
		/// </summary>
		private static void OnScannerAdded(IntPtr hScanner, IntPtr pParam)
		{
			lock (fpScannerMans)
			{
				HNObject h = new HNObject(hScanner, false);
				FPScanner.SetEvents(h);
				int fpScannerCount = fpScannerMans.Count;
				FPScanner[] scanners = new FPScanner[fpScannerCount];
				// scanners[i] pairs with fpScannerMans[i]. The list cannot change between the two
				// loops because the lock is held.
				for (int i = 0; i != fpScannerCount; i++)
				{
					scanners[i] = fpScannerMans[i].Scanners.OnAdded(h);
				}
				for (int i = 0; i != fpScannerCount; i++)
				{
					FPScannerMan fpScannerMan = fpScannerMans[i];
					NObject.Invoke<FPScannerManScannerEventArgs>(fpScannerMan.OnScannerAdded, new FPScannerManScannerEventArgs(scanners[i]), fpScannerMan.synchronizationContext);
				}
			}
		}

		/// <summary>
		/// Clears the handle's callbacks and removes its wrapper from every collection without
		/// disposing it. It then raises ScannerRemoved with the removed wrapper and disposes the
		/// wrappers only afterwards.
		/// </summary>
		private static void OnScannerRemoved(IntPtr hScanner, IntPtr pParam)
		{
			lock (fpScannerMans)
			{
				HNObject h = new HNObject(hScanner, false);
				FPScanner.ResetEvents(h);
				int fpScannerCount = fpScannerMans.Count;
				FPScanner[] scanners = new FPScanner[fpScannerCount];
				for (int i = 0; i != fpScannerCount; i++)
				{
					scanners[i] = fpScannerMans[i].Scanners.OnRemoved(h);
				}
				try
				{
					for (int i = 0; i != fpScannerCount; i++)
					{
						FPScannerMan fpScannerMan = fpScannerMans[i];
						NObject.Invoke<FPScannerManScannerEventArgs>(fpScannerMan.OnScannerRemoved, new FPScannerManScannerEventArgs(scanners[i]), fpScannerMan.synchronizationContext);
					}
				}
				finally
				{
					// Runs even when a handler throws, so every removed wrapper is disposed.
					// ResetOwner comes first so the wrapper is no longer owned when disposed.
					for (int i = 0; i != fpScannerCount; i++)
					{
						if (scanners[i] != null)
						{
							scanners[i].ResetOwner();
							scanners[i].Dispose();
						}
					}
				}
			}
		}

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(FPScannerManTypeOf, true); }
		}

		#endregion

		#region Construction

		public FPScannerMan()
			: this((string)null)
		{
		}

		/// <summary>
		/// Captures the calling thread's SynchronizationContext.Current, so a manager built on a UI
		/// thread raises events there.
		/// </summary>
		public FPScannerMan(string modules)
			: this(modules, SynchronizationContext.Current)
		{
		}

		public FPScannerMan(ISynchronizeInvoke synInvoke)
			: this((string)null, synInvoke)
		{
		}

		/// <summary>
		/// A null synInvoke gives a null context.
		/// </summary>
		public FPScannerMan(string modules, ISynchronizeInvoke synInvoke)
			: this(modules, synInvoke == null ? null : new Neurotec.ComponentModel.SynchronizeInvokeSynchronizationContext(synInvoke))
		{
		}

		/// <summary>
		/// Runs under the static lock, and the manager joins the list only after native
		/// initialization succeeds and its collection exists. If initialization throws, initialized
		/// stays false, and Dispose(false) then skips FPScannerManUninitialize.
		/// </summary>
		public FPScannerMan(string modules, SynchronizationContext synchronizationContext)
		{
			lock (fpScannerMans)
			{
				using (NStringWrapper modulesWrapper = new NStringWrapper(modules))
				{
					NResult.Check(FPScannerManInitializeWithModulesN(modulesWrapper));
				}
				initialized = true;
				this.synchronizationContext = synchronizationContext;
				this.scanners = new FPScannerCollection(this);
				fpScannerMans.Add(this);
				// Only the first manager registers the native add/remove callbacks, and later ones
				// share them.
				if (fpScannerMans.Count == 1)
				{
					FPScannerManSetScannerAddedCallbackEx(scannerAddedCallback, IntPtr.Zero);
					FPScannerManSetScannerRemovedCallbackEx(scannerRemovedCallback, IntPtr.Zero);
				}
			}
		}

		private void OnScannerAdded(FPScannerManScannerEventArgs ea)
		{
			if (ScannerAdded != null) ScannerAdded(this, ea);
		}

		private void OnScannerRemoved(FPScannerManScannerEventArgs ea)
		{
			if (ScannerRemoved != null) ScannerRemoved(this, ea);
		}

		#endregion

		#region Inernal properties

		internal SynchronizationContext SynchronizationContext
		{
			get { return synchronizationContext; }
		}

		#endregion
		#region Protected methods

		/// <summary>
		/// On the disposing path the manager leaves the list under the lock, and the last one out
		/// clears the native add/remove callbacks before uninitializing. Without disposing, only
		/// the native uninitialize runs, and only if the constructor got that far.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (fpScannerMans)
				{
					fpScannerMans.Remove(this);
					if (fpScannerMans.Count == 0)
					{
						FPScannerManSetScannerAddedCallbackEx(null, IntPtr.Zero);
						FPScannerManSetScannerRemovedCallbackEx(null, IntPtr.Zero);
					}
					FPScannerManUninitialize();
				}
			}
			else if (initialized)
			{
				FPScannerManUninitialize();
			}
			scanners = null;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Asks native code for the scanner handle of the device and returns this manager's wrapper
		/// for it from the collection.
		/// </summary>
		public FPScanner GetScannerFromDevice(Neurotec.Devices.NFScanner device)
		{
			IntPtr value;
			NResult.Check(FPScannerManGetScannerFromDevice(NObject.ToHandle(device), out value));
			return scanners[value];
		}

		#endregion

		#region Public properties

		public Neurotec.Devices.NDeviceManager DeviceManager
		{
			get { return NObject.GetObject<Neurotec.Devices.NDeviceManager>(FPScannerManGetDeviceManager, true); }
		}

		public FPScannerCollection Scanners
		{
			get
			{
				Check();
				return scanners;
			}
		}

		#endregion

		#region Events

		public event FPScannerManScannerEventHandler ScannerAdded;

		public event FPScannerManScannerEventHandler ScannerRemoved;

		#endregion

		/// <summary>
		/// Mirrors the native scanner list. Items are created through FPScannerFromHandle with this
		/// manager as owner, and ResetOwner is applied through FPScannerResetOwner.
		/// </summary>
		public sealed class FPScannerCollection : DeviceCollection<FPScanner>
		{
			#region Methods

			[DllImport("NDevices")]
			private static extern int FPScannerManGetScannerCount(out int value);

			[DllImport("NDevices")]
			private static extern int FPScannerManGetScanner(int index, out IntPtr value);

			#endregion

			private static FPScanner FPScannerFromHandle(HNObject handle, object owner)
			{
				return new FPScanner(handle, (FPScannerMan)owner);
			}

			private static void FPScannerResetOwner(FPScanner item)
			{
				item.ResetOwner();
			}

			#region Construction

			internal FPScannerCollection(FPScannerMan owner) : base(owner, FPScannerManGetScannerCount, FPScannerManGetScanner, FPScannerFromHandle, FPScannerResetOwner)
			{
			}

			#endregion

			#region Internal methods

			internal FPScanner OnAdded(HNObject hScanner)
			{
				return AddItem(hScanner);
			}

			/// <summary>
			/// The removed wrapper is returned undisposed, and OnScannerRemoved disposes it after
			/// the events.
			/// </summary>
			internal FPScanner OnRemoved(HNObject hScanner)
			{
				return RemoveItemNoDispose(base.IndexOf(hScanner));
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Linear search comparing Id, which calls native code for each scanner. Returns the
			/// first match's position or -1.
			/// </summary>
			public int IndexOf(string id)
			{
				int index = 0;
				foreach (FPScanner scanner in this)
				{
					if (scanner.Id == id)
					{
						return index;
					}
					index++;
				}
				return -1;
			}

			#endregion

			#region Public properties

			/// <summary>
			/// Returns the first scanner with that Id, or null when none matches.
			/// </summary>
			public FPScanner this[string id]
			{
				get
				{
					foreach (FPScanner scanner in this)
					{
						if (scanner.Id == id)
						{
							return scanner;
						}
					}
					return null;
				}
			}

			#endregion
		}
	}
	#endregion
}
