/*
 * Sets up the NDevices camera subsystem and exposes the cameras it knows as a CameraCollection.
 * Every instance calls CameraManInitialize on construction and CameraManUninitialize on disposal.
 * Construction and explicit disposal both run under a lock on the static cameraMans list, which
 * tracks live instances. A SynchronizationContext, taken from the caller or wrapped around an
 * ISynchronizeInvoke, is kept for internal use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.ComponentModel;

namespace Neurotec.DeviceManager
{
	[Obsolete("Use Neurotec.Devices.NDeviceManager instead.")]
	public sealed class CameraMan : Neurotec.NDisposable
	{
		#region Public static methods

		[DllImport("NDevices")]
		private static extern int CameraManTypeOf(out Interop.HNObject hValue);

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(CameraManTypeOf, true); }
		}

		#endregion

		#region Public constructor

		/// <summary>
		/// Uses the calling thread's current SynchronizationContext, which can be null.
		/// </summary>
		public CameraMan()
			: this(SynchronizationContext.Current)
		{
		}

		/// <summary>
		/// A null ISynchronizeInvoke gives a null context rather than throwing.
		/// </summary>
		public CameraMan(ISynchronizeInvoke synInvoke)
			: this(synInvoke == null ? null : new ComponentModel.SynchronizeInvokeSynchronizationContext(synInvoke))
		{
		}

		/// <summary>
		/// The lock serializes native initialization with the other constructors and disposals. The
		/// flag is set only after CameraManInitialize succeeds, so a failed initialization is never
		/// undone by the finalizer.
		/// </summary>
		public CameraMan(SynchronizationContext synchronizationContext)
		{
			lock (cameraMans)
			{
				NResult.Check(CameraManInitialize());
				initialized = true;
				this.synchronizationContext = synchronizationContext;
				this.cameras = new CameraCollection(this);

				cameraMans.Add(this);
			}
		}

		internal SynchronizationContext SynchronizationContext
		{
			get { return synchronizationContext; }
		}

		/// <summary>
		/// Explicit disposal removes the instance from the shared list and uninitializes under the
		/// lock; the finalizer path only uninitializes, and only if initialization succeeded.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (cameraMans)
				{
					cameraMans.Remove(this);
					CameraManUninitialize();
				}
			}
			else if (initialized)
			{
				CameraManUninitialize();
			}
			cameras = null;

		}

		#endregion

		#region Public methods

		[DllImport("NDevices")]
		private static extern int CameraManInitialize();

		[DllImport("NDevices")]
		private static extern void CameraManUninitialize();

		[DllImport("NDevices")]
		private static extern int CameraManGetDeviceManager(out Interop.HNObject hDeviceManager);

		[DllImport("NDevices")]
		private static extern int CameraManGetCameraFromDevice(Interop.HNObject hDevice, out IntPtr hCamera);

		/// <summary>
		/// The native call returns a raw pointer, which is matched against the handles of cameras
		/// already in the collection; with no match the result is null.
		/// </summary>
		public Camera GetCameraFromDevice(Neurotec.Devices.NCamera device)
		{
			IntPtr hCamera;
			NResult.Check(CameraManGetCameraFromDevice(NObject.ToHandle(device), out hCamera));
			return this.cameras[hCamera];
		}

		#endregion

		#region Public properties

		public Neurotec.Devices.NDeviceManager DeviceManager
		{
			get { return NObject.GetObject<Neurotec.Devices.NDeviceManager>(CameraManGetDeviceManager, true); }
		}

		#region Collections

		public sealed class CameraCollection : Neurotec.DeviceManager.ObjectModel.DeviceCollection<Camera>
		{
			#region Construction

			[DllImport("NDevices")]
			private static extern int CameraManGetCameraCount(out int value);

			[DllImport("NDevices")]
			private static extern int CameraManGetCamera(int index, out IntPtr value);

			/// <summary>
			/// Casts the collection owner back to CameraMan, so the owner passed to the base
			/// constructor has to be a CameraMan.
			/// </summary>
			private static Camera CameraFromHandle(Neurotec.Interop.HNObject handle, object owner)
			{
				return new Camera(handle, (CameraMan)owner);
			}

			private static void CameraResetOwner(Camera item)
			{
				item.ResetOwner();
			}

			internal CameraCollection(CameraMan owner)
				: base(owner,
				CameraManGetCameraCount,
				CameraManGetCamera,
				CameraFromHandle,
				CameraResetOwner)
			{
			}

			#endregion

			#region Public methods

			/// <summary>
			/// Linear scan that returns the position of the first camera whose Id equals id, or -1;
			/// each comparison reads Id from the native side.
			/// </summary>
			public int IndexOf(string id)
			{
				int index = 0;
				foreach (Camera camera in this)
				{
					if (camera.Id == id)
					{
						return index;
					}
					index++;
				}
				return -1;
			}

			/// <summary>
			/// Same scan as IndexOf(string), but yields the camera itself and null when nothing
			/// matches.
			/// </summary>
			public Camera this[string id]
			{
				get
				{
					foreach (Camera camera in this)
					{
						if (camera.Id == id)
						{
							return camera;
						}
					}
					return null;
				}
			}

			#endregion
		}

		#endregion

		public CameraCollection Cameras
		{
			get
			{
				Check();
				return cameras;
			}
		}

		#endregion

		#region Private fields

		private bool initialized;
		private SynchronizationContext synchronizationContext;
		private CameraCollection cameras;
		/// <summary>
		/// Static and shared by all instances; it is both the registry of live managers and the
		/// lock object.
		/// </summary>
		internal static List<CameraMan> cameraMans = new List<CameraMan>();

		#endregion
	}
}
