/*
 * Wraps native device handles from the NDevices library, plus component-model descriptors from
 * NCore, as managed classes for finger and palm scanners, iris and signature scanners, a
 * microphone and a virtual camera source. Each class has a static constructor that registers its
 * native type with NTypeMap, along with a lambda that wraps a handle in the matching managed
 * class. The scanner classes also register a static preview callback. Native code calls it with
 * device, image and parameter pointers; it finds the managed target and handler, raises the event,
 * and writes any changed status back. Methods that receive a new handle check the native result
 * first and dispose the handle if wrapping it throws.
 */
using Neurotec.Biometrics;
using Neurotec.Images;
using Neurotec.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;


namespace Neurotec.Devices
{
	#region NFScanner

	/// <summary>
	/// Managed wrapper for finger-type scanners. It is not sealed and its constructor is internal,
	/// so NPalmScanner can derive from it and reuse its supported-type queries and its preview
	/// callback registration.
	/// </summary>
	public class NFScanner : NBiometricDevice
	{
		#region Nested types

		/// <summary>
		/// Must match the native preview callback signature exactly. Status is passed by reference
		/// so the managed handler can change it, and arHObjects points to objectCount attribute
		/// handles.
		/// </summary>
		private delegate int NFScannerPreviewCallback(IntPtr hDevice, IntPtr hImage, ref NBiometricStatus status, IntPtr arHObjects, int objectCount, IntPtr pParam);

		#endregion

		#region Static fields

		// Kept in a static field so the delegate stays reachable while native code holds it.
		private static readonly NFScannerPreviewCallback previewCallback;

		#endregion

		#region Private fields

		/// <summary>
		/// Supplies the native type handle of the preview callback, both for
		/// NFScannerPreviewCallbackNativeType and for registering the callback delegate in the
		/// static constructor.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerPreviewCallbackTypeOf(out HNObject hValue);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerTypeOf(out HNObject hValue);

		/// <summary>
		/// The native getter fills a caller-supplied buffer of valueLength elements. The inherited
		/// GetArray helper drives it in the public query methods below.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerGetSupportedImpressionTypes(HNObject hDevice, IntPtr value, int valueLength);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerGetSupportedPositions(HNObject hDevice, IntPtr value, int valueLength);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerCapture(HNObject hDevice, int timeoutMilliseconds, out HNObject hImage);

		/// <summary>
		/// Returns the detected objects through out parameters as an array pointer and a count,
		/// together with the status and the image handle.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerCaptureEx(HNObject hDevice, NFImpressionType impressionType,NFPosition position, NFPosition[] missingPositions, int missingPositionCount, [MarshalAs(UnmanagedType.Bool)] bool automatic,
			int timeoutMilliseconds, out NBiometricStatus status, out IntPtr arHObjects, out int objectCount, out HNObject hImage);

		/// <summary>
		/// Same native entry point, but the object array and count outputs are taken as raw
		/// pointers instead of out parameters, so the caller chooses what to pass for them.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerCaptureEx(HNObject hDevice, NFImpressionType impressionType, NFPosition position, NFPosition[] missingPositions, int missingPositionCount, [MarshalAs(UnmanagedType.Bool)] bool automatic,
			int timeoutMilliseconds, out NBiometricStatus status, IntPtr parHObjects, IntPtr pObjectCount, out HNObject hImage);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerAddPreview(HNObject hDevice, HNCallback hCallback);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NFScannerRemovePreview(HNObject hDevice, HNCallback hCallback);

		#endregion

		#region Private methods

		/// <summary>
		/// Static, so one delegate instance serves every scanner. pParam resolves to a
		/// CallbackParam, which holds the subscribed handler and maps hDevice to the managed
		/// scanner passed as sender. On success it returns 0. Any exception is stored with
		/// NResult.SetLastError and its result code is returned, so no managed exception unwinds
		/// into native code.
		/// </summary>
		private static int PreviewCallback(IntPtr hDevice, IntPtr hImage, ref NBiometricStatus status, IntPtr arhObjects, int objectCount, IntPtr pParam)
		{
			try
			{
				var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				object target = param.GetTarget<NFScanner>(hDevice);
				// The image and attribute wrappers exist only for this call, and the using blocks
				// dispose them before control returns to native code. A handler must not keep the
				// Image or Objects from the event args after it returns.
				using (var image = NObject.FromHandle<NImage>(hImage, false, false))
				using (var array = new NObjectArray<NFAttributes>(arhObjects, objectCount, false, false, false, null))
				{
					// ToArray produces the managed attribute objects that the event args expose.
					// The finally block disposes them even when the handler throws.
					var attributes = array.ToArray();
					try
					{
						var eventArgs = new NFScannerPreviewEventArgs(image, status, attributes);
						((EventHandler<NFScannerPreviewEventArgs>)param.Delegate)(target, eventArgs);
						// Copies the status back through the ref parameter. A handler that sets
						// eventArgs.Status therefore changes the status the native side continues
						// with, and an untouched status is passed back unchanged.
						status = eventArgs.Status;
					}
					finally
					{
						NObject.DisposeArray(attributes);
					}
				}
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Both type properties call the corresponding TypeOf import through NObject.GetObject each
		/// time they are read.
		/// </summary>
		public static NType NativeType { get { return NObject.GetObject<NType>(NFScannerTypeOf, true); } }
		public static NType NFScannerPreviewCallbackNativeType { get { return NObject.GetObject<NType>(NFScannerPreviewCallbackTypeOf, true); } }

		#endregion

		#region Constructors

		/// <summary>
		/// Assigns the delegate to the static field before passing that same instance to NTypeMap.
		/// This keeps the delegate handed to native code reachable for the life of the type.
		/// </summary>
		static NFScanner()
		{
			previewCallback = PreviewCallback;
			// The lambda is the factory NTypeMap uses to turn a native handle of this type into an
			// NFScanner; the trailing types are passed to the same registration.
			NTypeMap.Add(NFScannerTypeOf, typeof(NFScanner), h => new NFScanner(h), typeof(NFingerScanner), typeof(NPalmScanner), typeof(NImage));
			// Ties the native callback type to the managed EventHandler type and to the static
			// delegate that translates between them.
			NTypeMap.Add(NFScannerPreviewCallbackTypeOf, typeof(EventHandler<NFScannerPreviewEventArgs>), previewCallback);
		}

		internal NFScanner(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The element count and buffer handling are left to the inherited GetArray, which is given
		/// the native getter to call.
		/// </summary>
		public NFImpressionType[] GetSupportedImpressionTypes()
		{
			return GetArray<NFImpressionType>(NFScannerGetSupportedImpressionTypes);
		}

		public NFPosition[] GetSupportedPositions()
		{
			return GetArray<NFPosition>(NFScannerGetSupportedPositions);
		}

		#endregion
	}

	#endregion

	#region NIrisScannerPreviewEventArgs

	/// <summary>
	/// Event data for iris scanner previews. Image and Objects are set once at construction, while
	/// Status stays writable so a handler can report a different status back to the scanner.
	/// </summary>
	public class NIrisScannerPreviewEventArgs : EventArgs
	{
		#region Public properties

		public NImage Image { get; private set; }
		public NBiometricStatus Status { get; set; }
		public IList<NEAttributes> Objects { get; private set; }

		#endregion

		#region Constructors

		public NIrisScannerPreviewEventArgs(NImage image, NBiometricStatus status, IList<NEAttributes> objects)
		{
			Image = image;
			Status = status;
			Objects = objects;
		}
		/// <summary>
		/// ReadOnlyCollection wraps the given array rather than copying it. The elements disposed
		/// by the preview callback after the handler returns are therefore the same objects the
		/// handler saw.
		/// </summary>
		public NIrisScannerPreviewEventArgs(NImage image, NBiometricStatus status, NEAttributes[] objects)
			: this(image, status, new ReadOnlyCollection<NEAttributes>(objects))
		{
		}

		#endregion
	}

	#endregion

	#region NIrisScanner

	/// <summary>
	/// Sealed, with a private constructor: instances come only from the factory registered in the
	/// static constructor.
	/// </summary>
	public sealed class NIrisScanner : NBiometricDevice
	{
		#region Nested types

		/// <summary>
		/// Same shape as the finger scanner callback; here the object handles are iris attribute
		/// objects.
		/// </summary>
		private delegate int NIrisScannerPreviewCallback(IntPtr hDevice, IntPtr hImage, ref NBiometricStatus status, IntPtr arHObjects, int objectCount, IntPtr pParam);

		#endregion

		#region Static fields

		/// <summary>
		/// Holds the one delegate instance that is registered with NTypeMap, in the same way as in
		/// NFScanner.
		/// </summary>
		private static readonly NIrisScannerPreviewCallback previewCallback;

		#endregion

		#region Private fields

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerPreviewCallbackTypeOf(out HNObject hValue);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerTypeOf(out HNObject hValue);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerGetSupportedPositions(HNObject hDevice, IntPtr value, int valueLength);

		/// <summary>
		/// Unlike the finger scanner capture, this one takes the eye position to capture.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerCapture(HNObject hDevice, NEPosition position, int timeoutMilliseconds, out HNObject hImage);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerCaptureEx(HNObject hDevice, NEPosition position, NEPosition[] arMissingPositions, int missingPositionCount, [MarshalAs(UnmanagedType.Bool)] bool automatic,
			int timeoutMilliseconds, out NBiometricStatus status, out IntPtr arHObjects, out int objectCount, out HNObject hImage);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerCaptureEx(HNObject hDevice, NEPosition position, NEPosition[] arMissingPositions, int missingPositionCount, [MarshalAs(UnmanagedType.Bool)] bool automatic,
			int timeoutMilliseconds, out NBiometricStatus status, IntPtr pArHObjects, IntPtr pObjectCount, out HNObject hImage);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerAddPreview(HNObject hDevice, HNCallback hCallback);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NIrisScannerRemovePreview(HNObject hDevice, HNCallback hCallback);

		#endregion

		#region Private methods

		/// <summary>
		/// Follows the same steps as NFScanner.PreviewCallback, but uses NEAttributes and
		/// NIrisScannerPreviewEventArgs. The target is resolved as an NIrisScanner.
		/// </summary>
		private static int PreviewCallback(IntPtr hDevice, IntPtr hImage, ref NBiometricStatus status, IntPtr arhObjects, int objectCount, IntPtr pParam)
		{
			try
			{
				var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				object target = param.GetTarget<NIrisScanner>(hDevice);
				using (var image = NObject.FromHandle<NImage>(hImage, false, false))
				using (var array = new NObjectArray<NEAttributes>(arhObjects, objectCount, false, false, false, null))
				{
					var attributes = array.ToArray();
					try
					{
						var eventArgs = new NIrisScannerPreviewEventArgs(image, status, attributes);
						((EventHandler<NIrisScannerPreviewEventArgs>)param.Delegate)(target, eventArgs);
						// The handler's status is returned to native code through the ref
						// parameter.
						status = eventArgs.Status;
					}
					finally
					{
						NObject.DisposeArray(attributes);
					}
				}
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NIrisScannerTypeOf, true); } }
		public static NType NIrisScannerPreviewCallbackNativeType { get { return NObject.GetObject<NType>(NIrisScannerPreviewCallbackTypeOf, true); } }

		#endregion

		#region Constructors

		/// <summary>
		/// Registers the scanner type with its factory and NImage, then the callback type with the
		/// static delegate.
		/// </summary>
		static NIrisScanner()
		{
			previewCallback = PreviewCallback;
			NTypeMap.Add(NIrisScannerTypeOf, typeof(NIrisScanner), h => new NIrisScanner(h), typeof(NImage));
			NTypeMap.Add(NIrisScannerPreviewCallbackTypeOf, typeof(EventHandler<NIrisScannerPreviewEventArgs>), previewCallback);
		}

		private NIrisScanner(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Returns the eye positions this device reports, using the inherited array helper.
		/// </summary>
		public NEPosition[] GetSupportedPositions()
		{
			return GetArray<NEPosition>(NIrisScannerGetSupportedPositions);
		}

		#endregion
	}

	#endregion

	#region NMicrophone

	/// <summary>
	/// Derives from NCaptureDevice rather than NBiometricDevice and registers no preview callback;
	/// its data is read by pulling sound samples on demand.
	/// </summary>
	public sealed class NMicrophone : NCaptureDevice
	{
		#region Private fields

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NMicrophoneTypeOf(out HNObject hValue);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NMicrophoneGetSoundSample(HNObject hDevice, out HNObject hSoundBuffer);

		/// <summary>
		/// The time stamp and duration come back as 64-bit values, which GetSoundSample converts to
		/// TimeSpan.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NMicrophoneGetSoundSampleEx(HNObject hDevice, out long timeStamp, out long duration, out HNObject hSoundBuffer);

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NMicrophoneTypeOf, true); } }

		#endregion

		#region Constructors

		static NMicrophone()
		{
			// Registers the microphone factory; NSoundBuffer is passed along with it.
			NTypeMap.Add(NMicrophoneTypeOf, typeof(NMicrophone), h => new NMicrophone(h), typeof(Neurotec.Sound.NSoundBuffer));
		}

		private NMicrophone(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// NResult.Check throws before anything is wrapped when the native call fails. If wrapping
		/// the returned handle throws, the handle is disposed and the exception is rethrown, so it
		/// does not leak. On success the returned NSoundBuffer wraps it.
		/// </summary>
		public Neurotec.Sound.NSoundBuffer GetSoundSample()
		{
			HNObject hSoundBuffer;
			NResult.Check(NMicrophoneGetSoundSample(SafeHandle, out hSoundBuffer));
			try
			{
				return NObject.FromHandle<Neurotec.Sound.NSoundBuffer>(hSoundBuffer);
			}
			catch
			{
				hSoundBuffer.Dispose();
				throw;
			}
		}

		/// <summary>
		/// The native values are used as TimeSpan ticks of 100 ns. For example, a duration of
		/// 10,000,000 becomes one second and a time stamp of 5,000 becomes 0.5 ms.
		/// </summary>
		public Neurotec.Sound.NSoundBuffer GetSoundSample(out TimeSpan timeStamp, out TimeSpan duration)
		{
			long pTimeStamp, pDuration;
			HNObject hSoundBuffer;
			NResult.Check(NMicrophoneGetSoundSampleEx(SafeHandle, out pTimeStamp, out pDuration, out hSoundBuffer));
			try
			{
				// The out values are assigned before wrapping. If FromHandle then throws, the
				// handle is disposed and the caller only sees the exception.
				timeStamp = new TimeSpan(pTimeStamp);
				duration = new TimeSpan(pDuration);
				return NObject.FromHandle<Neurotec.Sound.NSoundBuffer>(hSoundBuffer);
			}
			catch
			{
				hSoundBuffer.Dispose();
				throw;
			}
		}

		#endregion
	}

	#endregion

	#region NPalmScanner

	/// <summary>
	/// Inherits the impression type and position queries and the preview callback from NFScanner,
	/// so its static constructor registers only its own native type and factory.
	/// </summary>
	public sealed class NPalmScanner : NFScanner
	{
		#region Private fields

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NPalmScannerTypeOf(out HNObject hValue);

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NPalmScannerTypeOf, true); } }

		#endregion

		#region Constructors

		static NPalmScanner()
		{
			NTypeMap.Add(NPalmScannerTypeOf, typeof(NPalmScanner), h => new NPalmScanner(h));
		}

		private NPalmScanner(HNObject handle)
			: base(handle)
		{
		}

		#endregion
	}

	#endregion

	#region NSignatureScannerPreviewEventArgs

	/// <summary>
	/// Event data for signature scanner previews, shaped like the iris version but holding
	/// NAAttributes. Only Status can be changed after construction.
	/// </summary>
	public class NSignatureScannerPreviewEventArgs : EventArgs
	{
		#region Public properties

		public NImage Image { get; private set; }
		public NBiometricStatus Status { get; set; }
		public IList<NAAttributes> Objects { get; private set; }

		#endregion

		#region Constructors

		public NSignatureScannerPreviewEventArgs(NImage image, NBiometricStatus status, IList<NAAttributes> objects)
		{
			Image = image;
			Status = status;
			Objects = objects;
		}
		/// <summary>
		/// Wraps the array in a read-only view without copying it.
		/// </summary>
		public NSignatureScannerPreviewEventArgs(NImage image, NBiometricStatus status, NAAttributes[] objects)
			: this(image, status, new ReadOnlyCollection<NAAttributes>(objects))
		{
		}

		#endregion
	}

	#endregion

	#region NSignatureScanner

	/// <summary>
	/// Sealed wrapper for signature scanners; instances are created only by the registered factory.
	/// </summary>
	public sealed class NSignatureScanner : NBiometricDevice
	{
		#region Nested types

		/// <summary>
		/// Unlike the other preview callbacks, this one receives no attribute handles or count:
		/// only the device, the image, the status and the parameter.
		/// </summary>
		private delegate int NSignatureScannerPreviewCallback(IntPtr hDevice, IntPtr hImage, ref NBiometricStatus status, IntPtr pParam);

		#endregion

		#region Static fields

		private static readonly NSignatureScannerPreviewCallback previewCallback;

		#endregion

		#region Private fields

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerPreviewCallbackTypeOf(out HNObject hValue);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerTypeOf(out HNObject hValue);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerCapture(HNObject hDevice, int timeoutMilliseconds, out HNObject hImage);

		/// <summary>
		/// Besides the attribute objects, this capture also returns an array of vector handles with
		/// its own count.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerCaptureEx(HNObject hDevice, int timeoutMilliseconds, out NBiometricStatus status, out IntPtr arHObjects, out int objectCount, out HNObject hImage, out IntPtr arHVectors, out int vectorCount);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerCaptureEx(HNObject hDevice, int timeoutMilliseconds, out NBiometricStatus status, IntPtr pArHObjects, IntPtr pObjectCount, out HNObject hImage, IntPtr pArHVectors, IntPtr pVectorCount);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerAddPreview(HNObject hDevice, HNCallback hCallback);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NSignatureScannerRemovePreview(HNObject hDevice, HNCallback hCallback);

		#endregion

		#region Private methods

		/// <summary>
		/// The native callback supplies no attribute handles, so the attributes come from a locally
		/// created NObjectArray&lt;NAAttributes&gt;(0) instead of from native memory. The target
		/// lookup, status write-back and error result work as in the other scanners.
		/// </summary>
		private static int PreviewCallback(IntPtr hDevice, IntPtr hImage, ref NBiometricStatus status, IntPtr pParam)
		{
			try
			{
				var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
				object target = param.GetTarget<NSignatureScanner>(hDevice);
				using (var image = NObject.FromHandle<NImage>(hImage, false, false))
				using (var array = new NObjectArray<NAAttributes>(0))
				{
					var attributes = array.ToArray();
					try
					{
						var eventArgs = new NSignatureScannerPreviewEventArgs(image, status, attributes);
						((EventHandler<NSignatureScannerPreviewEventArgs>)param.Delegate)(target, eventArgs);
						status = eventArgs.Status;
					}
					finally
					{
						NObject.DisposeArray(attributes);
					}
				}
				return 0;
			}
			catch (Exception ex)
			{
				return NResult.SetLastError(ex);
			}
		}

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NSignatureScannerTypeOf, true); } }
		public static NType NSignatureScannerPreviewCallbackNativeType { get { return NObject.GetObject<NType>(NSignatureScannerPreviewCallbackTypeOf, true); } }

		#endregion

		#region Constructors

		/// <summary>
		/// Registers the signature scanner factory and the callback type in the same order as the
		/// other scanners.
		/// </summary>
		static NSignatureScanner()
		{
			previewCallback = PreviewCallback;
			NTypeMap.Add(NSignatureScannerTypeOf, typeof(NSignatureScanner), h => new NSignatureScanner(h), typeof(NImage));
			NTypeMap.Add(NSignatureScannerPreviewCallbackTypeOf, typeof(EventHandler<NSignatureScannerPreviewEventArgs>), previewCallback);
		}

		private NSignatureScanner(HNObject handle)
			: base(handle)
		{
		}

		#endregion
	}

	#endregion
}

namespace Neurotec.Devices.Virtual
{
	#region NVirtualCameraSource

	/// <summary>
	/// Lets images or image files be pushed into a camera that the device manager exposes. A source
	/// is created only through Connect.
	/// </summary>
	public class NVirtualCameraSource : NObject
	{
		#region Private fields

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		public static extern int NVirtualCameraSourceTypeOf(out HNObject hType);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NVirtualCameraSourceConnect(HNObject hDeviceManager, out HNObject phSource);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NVirtualCameraSourceGetCamera(HNObject hSource, out HNObject phValue);

		/// <summary>
		/// Start and duration are passed as 64-bit tick counts, and pIndex receives the index the
		/// native side assigns to the pushed sample.
		/// </summary>
		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NVirtualCameraSourcePushSample(HNObject hSource, HNObject hImage, long start, long duration, [Out] out int pIndex);

		[DllImport("NDevices", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NVirtualCameraSourcePushFileSample(HNObject hSource, HNString hFileName, long start, long duration, [Out] out int pIndex);

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NVirtualCameraSourceTypeOf, true); } }

		#endregion

		#region Constructors

		static NVirtualCameraSource()
		{
			NTypeMap.Add(NVirtualCameraSourceTypeOf, typeof(NVirtualCameraSource), h => new NVirtualCameraSource(h));
		}

		private NVirtualCameraSource(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Reads the camera through the inherited GetObject helper, calling the native getter on
		/// this source's handle.
		/// </summary>
		public NCamera Camera
		{
			get
			{
				return GetObject<NCamera>(NVirtualCameraSourceGetCamera);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Creates a source bound to the given device manager. The result is checked first, and the
		/// new handle is disposed if wrapping it throws.
		/// </summary>
		public static NVirtualCameraSource Connect(NDeviceManager deviceManger)
		{
			HNObject hCameraSource;
			NResult.Check(NVirtualCameraSourceConnect(ToHandle(deviceManger), out hCameraSource));
			try
			{
				return NObject.FromHandle<NVirtualCameraSource>(hCameraSource);
			}
			catch
			{
				hCameraSource.Dispose();
				throw;
			}
		}
		/// <summary>
		/// TimeSpan values are converted to ticks. For example, a start of 2 seconds becomes
		/// 20,000,000 and a duration of 40 ms becomes 400,000. Returns the native index of the
		/// pushed sample.
		/// </summary>
		public int PushSample(NImage image, TimeSpan start, TimeSpan duration)
		{
			int pIndex;
			NResult.Check(NVirtualCameraSourcePushSample(SafeHandle, ToHandle(image), start.Ticks, duration.Ticks, out pIndex));
			return pIndex;
		}

		public int PushSample(string fileName, TimeSpan start, TimeSpan duration)
		{
			// The file name is marshalled through an NStringWrapper whose handle is passed to
			// native code. The using block disposes the wrapper after the call.
			using (var hFileName = new NStringWrapper(fileName))
			{
				int pIndex;
				NResult.Check(NVirtualCameraSourcePushFileSample(SafeHandle, hFileName.Handle, start.Ticks, duration.Ticks, out pIndex));
				return pIndex;
			}
		}

		#endregion
	}

	#endregion
}

namespace Neurotec.Devices.ComponentModel
{
	#region NDeviceEventDescriptor

	/// <summary>
	/// These descriptor types come from NCore rather than NDevices. Each class only registers its
	/// native type so that handles of that type are wrapped as the matching managed descriptor.
	/// </summary>
	public sealed class NDeviceEventDescriptor : Neurotec.ComponentModel.NCustomEventDescriptor
	{
		#region Private fields

		[DllImport("NCore", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NDeviceEventDescriptorTypeOf(out HNObject hValue);

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NDeviceEventDescriptorTypeOf, true); } }

		#endregion

		#region Constructors

		static NDeviceEventDescriptor()
		{
			NTypeMap.Add(NDeviceEventDescriptorTypeOf, typeof(NDeviceEventDescriptor), h => new NDeviceEventDescriptor(h));
		}

		private NDeviceEventDescriptor(HNObject handle)
			: base(handle)
		{
		}

		#endregion
	}

	#endregion

	#region NDeviceMethodDescriptor

	/// <summary>
	/// Registers the device method descriptor type with its factory, in the same way as the event
	/// descriptor.
	/// </summary>
	public sealed class NDeviceMethodDescriptor : Neurotec.ComponentModel.NCustomMethodDescriptor
	{
		#region Private fields

		[DllImport("NCore", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NDeviceMethodDescriptorTypeOf(out HNObject hValue);

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NDeviceMethodDescriptorTypeOf, true); } }

		#endregion

		#region Constructors

		static NDeviceMethodDescriptor()
		{
			NTypeMap.Add(NDeviceMethodDescriptorTypeOf, typeof(NDeviceMethodDescriptor), h => new NDeviceMethodDescriptor(h));
		}

		private NDeviceMethodDescriptor(HNObject handle)
			: base(handle)
		{
		}

		#endregion
	}

	#endregion

	#region NDevicePropertyDescriptor

	/// <summary>
	/// Registers the device property descriptor type with its factory, in the same way as the other
	/// two descriptors.
	/// </summary>
	public sealed class NDevicePropertyDescriptor : Neurotec.ComponentModel.NCustomPropertyDescriptor
	{
		#region Private fields

		[DllImport("NCore", CallingConvention = Settings.LibraryCallingConvention, CharSet = Settings.LibraryCharSet)]
		private static extern int NDevicePropertyDescriptorTypeOf(out HNObject hValue);

		#endregion

		#region Public properties

		public static NType NativeType { get { return NObject.GetObject<NType>(NDevicePropertyDescriptorTypeOf, true); } }

		#endregion

		#region Constructors

		static NDevicePropertyDescriptor()
		{
			NTypeMap.Add(NDevicePropertyDescriptorTypeOf, typeof(NDevicePropertyDescriptor), h => new NDevicePropertyDescriptor(h));
		}

		private NDevicePropertyDescriptor(HNObject handle)
			: base(handle)
		{
		}

		#endregion
	}
	#endregion
}
