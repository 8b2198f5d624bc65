/*
 * Wraps native NDevices biometric devices, cameras and capture devices in managed classes. Each
 * member passes the object's SafeHandle to a P/Invoke entry point and hands the int result code to
 * NResult.Check, with values coming back through out parameters. Static constructors register each
 * managed type with NTypeMap, together with a factory that builds it from a native handle and the
 * event-handler types of its callbacks. Events run the other way: add and remove wrap the handler
 * with a static delegate into a callback handle. Native code then calls a static method that
 * rebuilds the sender and event arguments from raw pointers before invoking the handler.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Neurotec.Biometrics;
using Neurotec.Drawing;
using Neurotec.Images;
using Neurotec.IO;
using Neurotec.Media;
using HNCallback = Neurotec.Interop.HNCallback;
using HNObject = Neurotec.Interop.HNObject;

namespace Neurotec.Devices
{
	/// <summary>
	/// Carries the biometric that the native capture-preview callback reports; the constructor sets
	/// the property once and its setter is private.
	/// </summary>
	public class NBiometricDeviceCapturePreviewEventArgs : EventArgs
	{
		public NBiometricDeviceCapturePreviewEventArgs(NBiometric biometric)
		{
			Biometric = biometric;
		}

		public NBiometric Biometric { get; private set; }
	}

	/// <summary>
	/// Managed view of a native biometric device; it is created from a handle by the factory
	/// registered in the static constructor.
	/// </summary>
	public class NBiometricDevice : NDevice
	{
		#region Nested types

		// ReSharper disable InconsistentNaming
		private delegate int NBiometricDeviceCapturePreviewCallback(IntPtr hDevice, IntPtr hBiometric, IntPtr pParam);
		// ReSharper restore InconsistentNaming

		#endregion

		#region Static fields

		private static readonly NBiometricDeviceCapturePreviewCallback capturePreviewCallback;

		#endregion

		#region Static methods

		/// <summary>
		/// Every import below uses the platform's default calling convention and returns an int
		/// result code. That code is passed to NResult.Check, and any value comes back through an
		/// out parameter.
		/// </summary>
		[DllImport("NDevices", EntryPoint = "NBiometricDeviceCapturePreviewCallbackTypeOf", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceCapturePreviewCallbackTypeOf(out HNObject hValue);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceTypeOf", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceTypeOf(out HNObject hValue);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceCancel", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceCancel(HNObject hDevice);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceStartSequence", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceStartSequence(HNObject hDevice);

	    [DllImport("NDevices", EntryPoint = "NBiometricDeviceEndSequence", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceEndSequence(HNObject hDevice);

        [DllImport("NDevices", EntryPoint = "NBiometricDeviceCapture", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceCapture(HNObject hDevice, HNObject hBiometric, int timeoutMilliseconds, out NBiometricStatus pStatus);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceGetBiometricType", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceGetBiometricType(HNObject hDevice, out NBiometricType value);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceGetVendorId", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceGetVendorId(HNObject hDevice, out ushort pValue);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceGetProductId", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceGetProductId(HNObject hDevice, out ushort pValue);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceIsSpoofDetectionSupported", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceIsSpoofDetectionSupported(HNObject hDevice, out bool pValue);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceGetSpoofDetection", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceGetSpoofDetection(HNObject hDevice, out bool pValue);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceSetSpoofDetection", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceSetSpoofDetection(HNObject hDevice, bool value);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceAddCapturePreview", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceAddCapturePreview(HNObject hDevice, HNCallback hCallback);

		[DllImport("NDevices", EntryPoint = "NBiometricDeviceRemoveCapturePreview", CallingConvention = CallingConvention.Winapi)]
		private static extern int NBiometricDeviceRemoveCapturePreview(HNObject hDevice, HNCallback hCallback);

	    /// <summary>
	    /// Native code calls this through capturePreviewCallback. pParam points to the
	    /// CallbackParam built by NTypes.CreateCallback, which holds the subscriber's handler, and
	    /// GetTarget maps hDevice back to the managed NBiometricDevice used as the sender.
	    /// </summary>
	    private static int CapturePreviewCallback(IntPtr hDevice, IntPtr hBiometric, IntPtr pParam)
	    {
	        try
	        {
                var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
                var target = param.GetTarget<NBiometricDevice>(hDevice);
	            // The biometric handle is wrapped with the same flags for every preview, so each
	            // event gets its own managed wrapper over the handle supplied by native code.
	            var e = new NBiometricDeviceCapturePreviewEventArgs(FromHandle<NBiometric>(hBiometric, false, true));
                ((EventHandler<NBiometricDeviceCapturePreviewEventArgs>)param.Delegate)(target, e);
	            // Zero tells the native caller that the handler ran without throwing.
	            return 0;
	        }
	        catch (Exception ex)
	        {
	            // The catch keeps a managed exception from unwinding into the native caller; the
	            // exception is stored through SetLastError and that method's return value becomes
	            // the callback's result code.
	            return NResult.SetLastError(ex);
	        }
	    }

	    #endregion

		/// <summary>
		/// The static field keeps the callback delegate reachable for as long as the type is
		/// loaded, so the garbage collector cannot reclaim it while native code may still call it
		/// through a registered callback.
		/// </summary>
		static NBiometricDevice()
		{
			capturePreviewCallback = CapturePreviewCallback;
            // Maps the native type returned by NBiometricDeviceTypeOf to this class and its handle
            // factory, along with the listed related managed types.
            NTypeMap.Add(NBiometricDeviceTypeOf, typeof(NBiometricDevice), h => new NBiometricDevice(h), typeof(NFScanner), typeof(NIrisScanner), typeof(NSignatureScanner), typeof(NBiometricTypes));
			// Registers the preview callback's native type against the managed handler type and
			// the static delegate that serves every subscription.
			NTypeMap.Add(NBiometricDeviceCapturePreviewCallbackTypeOf, typeof(EventHandler<NBiometricDeviceCapturePreviewEventArgs>), capturePreviewCallback);
		}

		/// <summary>
		/// Looks up the native type descriptor through the same TypeOf function used for
		/// registration.
		/// </summary>
		public static NType NativeType
		{
			get { return GetObject<NType>(NBiometricDeviceTypeOf, true); }
		}

		public static NType NBiometricDeviceCapturePreviewCallbackNativeType
		{
			get { return GetObject<NType>(NBiometricDeviceCapturePreviewCallbackTypeOf, true); }
		}

		#region Constructor

		internal NBiometricDevice(HNObject handle)
 			: base(handle)
		{
		}
		#endregion

		/// <summary>
		/// Forwards to the native cancel entry point for this device.
		/// </summary>
		public void Cancel()
		{
			NResult.Check(NBiometricDeviceCancel(SafeHandle));
		}

		/// <summary>
		/// StartSequence and EndSequence each make one native call and keep no managed state, so
		/// the managed side does not track whether a sequence is open.
		/// </summary>
		public void StartSequence()
		{
			NResult.Check(NBiometricDeviceStartSequence(SafeHandle));
		}

		public void EndSequence()
		{
			NResult.Check(NBiometricDeviceEndSequence(SafeHandle));
		}

		/// <summary>
		/// With no timeout given, -1 is forwarded unchanged to the native capture call.
		/// </summary>
		public NBiometricStatus Capture(NBiometric biometric)
		{
		    return Capture(biometric, -1);
		}

        public NBiometricStatus Capture(NBiometric biometric, TimeSpan timeout)
	    {
            // The checked cast throws OverflowException when the span exceeds int milliseconds,
            // and fractions are truncated. For example, 2.5 s gives 2500 and 1.9 ms gives 1, while
            // TimeSpan.MaxValue throws before any native call.
            return Capture(biometric, checked((int)timeout.TotalMilliseconds));
	    }

        public NBiometricStatus Capture(NBiometric biometric, int timeoutMilliseconds)
        {
            NBiometricStatus status;
            // ToHandle turns the managed biometric into its native handle. The device fills in
            // that biometric, and the returned status reports how the capture ended, apart from
            // the result code checked here.
            NResult.Check(NBiometricDeviceCapture(SafeHandle, ToHandle(biometric), timeoutMilliseconds, out status));
            return status;
        }

		/// <summary>
		/// Each property getter queries the native device on every access; no value is cached on
		/// the managed side.
		/// </summary>
		public NBiometricType BiometricType
		{
			get
			{
			    NBiometricType value;
                NResult.Check(NBiometricDeviceGetBiometricType(SafeHandle, out value));
				return value;
			}
		}

		public ushort VendorId
		{
			get
			{
                ushort value;
                NResult.Check(NBiometricDeviceGetVendorId(SafeHandle, out value));
				return value;
			}
		}

		public ushort ProductId
		{
			get
			{
                ushort value;
                NResult.Check(NBiometricDeviceGetProductId(SafeHandle, out value));
				return value;
			}
		}

		public bool IsSpoofDetectionSupported
		{
			get
			{
                bool value;
                NResult.Check(NBiometricDeviceIsSpoofDetectionSupported(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Getter and setter go straight to native code. IsSpoofDetectionSupported is a separate
		/// query, and this setter does not consult it.
		/// </summary>
		public bool SpoofDetection
		{
			get
			{
                bool value;
                NResult.Check(NBiometricDeviceGetSpoofDetection(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(NBiometricDeviceSetSpoofDetection(SafeHandle, value));
			}
		}

		/// <summary>
		/// Each add or remove builds a temporary callback handle from the static trampoline, this
		/// device and the handler, and disposes it after the native call returns. Remove builds a
		/// new handle from the same three values rather than reusing the one created by add.
		/// </summary>
		public event EventHandler<NBiometricDeviceCapturePreviewEventArgs> CapturePreview
		{
			add
			{
				using (var hCallback = NTypes.CreateCallback(capturePreviewCallback, this, value))
				{
					NResult.Check(NBiometricDeviceAddCapturePreview(SafeHandle, hCallback));
				}
			}
			remove
			{
				using (var hCallback = NTypes.CreateCallback(capturePreviewCallback, this, value))
				{
					NResult.Check(NBiometricDeviceRemoveCapturePreview(SafeHandle, hCallback));
				}
			}
		}
	}

	/// <summary>
	/// Carries the stream, identifier and property bag that the still-captured callback reports;
	/// each property is set once in the constructor.
	/// </summary>
	public class NCameraStillCapturedEventArgs : EventArgs
	{
		public NCameraStillCapturedEventArgs(NStream stream, object id, NPropertyBag properties)
		{
			Stream = stream;
			Id = id;
			Properties = properties;
		}

		public NStream Stream { get; private set; }

		public object Id { get; private set; }

		public NPropertyBag Properties { get; private set; }
	}

	/// <summary>
	/// Camera built on NCaptureDevice. It adds frame and video-sample reads, focus control and
	/// still capture with its own format list and event. The constructor is private, so instances
	/// come from the factory registered in the static constructor.
	/// </summary>
	public sealed class NCamera : NCaptureDevice
	{
		#region Nested types

		// ReSharper disable InconsistentNaming
		private delegate int NCameraStillCapturedCallback(IntPtr hDevice, IntPtr hStream, IntPtr hId, IntPtr hProperties, IntPtr pParam);
		// ReSharper restore InconsistentNaming

		#endregion

		#region Static fields

		private static readonly NCameraStillCapturedCallback stillCapturedCallback;

		#endregion

		#region Static methods

		[DllImport("NDevices", EntryPoint = "NCameraStatusTypeOf", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraStatusTypeOf(out HNObject hValue);

		[DllImport("NDevices", EntryPoint = "NCameraStillCapturedCallbackTypeOf", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraStillCapturedCallbackTypeOf(out HNObject hValue);

		[DllImport("NDevices", EntryPoint = "NCameraTypeOf", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraTypeOf(out HNObject hValue);

		[DllImport("NDevices", EntryPoint = "NCameraGetFrame", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraGetFrame(HNObject hDevice, out HNObject hImage);

		[DllImport("NDevices", EntryPoint = "NCameraGetFrameEx", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraGetFrameEx(HNObject hDevice, out long timeStamp, out long duration, out HNObject hImage);

		[DllImport("NDevices", EntryPoint = "NCameraGetVideoSample", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraGetVideoSample(HNObject hDevice, out HNObject hSample);

		[DllImport("NDevices", EntryPoint = "NCameraIsVideoSampleSupported", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraIsVideoSampleSupported(HNObject hDevice, out bool value);

		[DllImport("NDevices", EntryPoint = "NCameraIsFocusSupported", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraIsFocusSupported(HNObject hDevice, out bool value);

		[DllImport("NDevices", EntryPoint = "NCameraIsFocusRegionSupported", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraIsFocusRegionSupported(HNObject hDevice, out bool value);

		/// <summary>
		/// Two imports share the NCameraSetFocusRegion entry point: one passes a rectangle by
		/// reference and the other a raw pointer, so FocusRegion's setter can send IntPtr.Zero for
		/// null.
		/// </summary>
		[DllImport("NDevices", EntryPoint = "NCameraGetFocusRegion", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraGetFocusRegion(HNObject hDevice, out RectangleF value, out bool hasValue);

		[DllImport("NDevices", EntryPoint = "NCameraSetFocusRegion", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraSetFocusRegion(HNObject hDevice, [In] ref RectangleF value);

		[DllImport("NDevices", EntryPoint = "NCameraSetFocusRegion", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraSetFocusRegion(HNObject hDevice, IntPtr pValue);

        [DllImport("NDevices", EntryPoint = "NCameraResetFocus", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraResetFocus(HNObject hDevice);

		[DllImport("NDevices", EntryPoint = "NCameraFocus", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraFocus(HNObject hDevice, out NCameraStatus status);

		[DllImport("NDevices", EntryPoint = "NCameraIsStillCaptureSupported", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraIsStillCaptureSupported(HNObject hDevice, out bool value);

		[DllImport("NDevices", EntryPoint = "NCameraGetStillFormats", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraGetStillFormats(HNObject hDevice, out IntPtr arhFormats, out int formatCount);

		[DllImport("NDevices", EntryPoint = "NCameraGetCurrentStillFormat", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraGetCurrentStillFormat(HNObject hDevice, out HNObject hFormat);

		[DllImport("NDevices", EntryPoint = "NCameraSetCurrentStillFormat", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraSetCurrentStillFormat(HNObject hDevice, HNObject hFormat);

        [DllImport("NDevices", EntryPoint = "NCameraCaptureStill", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraCaptureStill(HNObject hDevice, out NCameraStatus status);

		[DllImport("NDevices", EntryPoint = "NCameraAddStillCaptured", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraAddStillCaptured(HNObject hDevice, HNCallback hCallback);

        [DllImport("NDevices", EntryPoint = "NCameraRemoveStillCaptured", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCameraRemoveStillCaptured(HNObject hDevice, HNCallback hCallback);

	    /// <summary>
	    /// Same pattern as the biometric preview callback. Here three handles are wrapped, and the
	    /// identifier is converted from a native NValue into a plain boxed object through
	    /// NValue.ToObject.
	    /// </summary>
	    private static int StillCapturedCallback(IntPtr hDevice, IntPtr hStream, IntPtr hId, IntPtr hProperties, IntPtr pParam)
	    {
	        try
	        {
	            var param = (NTypes.CallbackParam)NTypes.GetObjectFromPointer(pParam);
	            var target = param.GetTarget<NCamera>(hDevice);
	            var e = new NCameraStillCapturedEventArgs(FromHandle<NStream>(hStream, false, false), NValue.ToObject(FromHandle<NValue>(hId, false, false)), FromHandle<NPropertyBag>(hProperties, false, false));
	            ((EventHandler<NCameraStillCapturedEventArgs>)param.Delegate)(target, e);
	            return 0;
	        }
	        catch (Exception ex)
	        {
	            return NResult.SetLastError(ex);
	        }
	    }

	    #endregion

		/// <summary>
		/// Sets the static callback before registration so the delegate is in place when NTypeMap
		/// receives it; NCameraStatus is registered as a plain type with no factory.
		/// </summary>
		static NCamera()
		{
			stillCapturedCallback = StillCapturedCallback;
            NTypeMap.Add(NCameraTypeOf, typeof(NCamera), h => new NCamera(h), typeof(NImage));
			NTypeMap.Add(NCameraStatusTypeOf, typeof(NCameraStatus));
			NTypeMap.Add(NCameraStillCapturedCallbackTypeOf, typeof(EventHandler<NCameraStillCapturedEventArgs>), stillCapturedCallback);
		}

		public static NType NativeType
		{
			get { return GetObject<NType>(NCameraTypeOf, true); }
		}

		public static NType NCameraStatusNativeType
		{
			get { return GetObject<NType>(NCameraStatusTypeOf, true); }
		}

		public static NType NCameraStillCapturedCallbackNativeType
		{
			get { return GetObject<NType>(NCameraStillCapturedCallbackTypeOf, true); }
		}

		#region Constructor

		private NCamera(HNObject handle)
			: base(handle)
		{
		}

		#endregion

		/// <summary>
		/// The native call gives back an owned image handle. If wrapping it throws, the handle is
		/// disposed before rethrowing so it does not leak; on success the returned NImage holds it.
		/// </summary>
		public NImage GetFrame()
		{
			HNObject hImage;
			NResult.Check(NCameraGetFrame(SafeHandle, out hImage));
			try
			{
				return FromHandle<NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Native time values are read as TimeSpan ticks of 100 ns, so 10,000,000 becomes one
		/// second. The out parameters are set only after the native call succeeds, and the handle
		/// is disposed if wrapping throws.
		/// </summary>
		public NImage GetFrame(out TimeSpan timeStamp, out TimeSpan duration)
		{
			long timeStampTicks;
			long durationTicks;
			HNObject hImage;
			NResult.Check(NCameraGetFrameEx(SafeHandle, out timeStampTicks, out durationTicks, out hImage));
		 	try
		 	{
		 		timeStamp = new TimeSpan(timeStampTicks);
				duration = new TimeSpan(durationTicks);
				return FromHandle<NImage>(hImage);
		 	}
		 	catch
		 	{
		 		hImage.Dispose();
		 		throw;
		 	}

		}

		/// <summary>
		/// Uses the same dispose-on-failure handoff as GetFrame. IsVideoSampleSupported is a
		/// separate query that this method does not check.
		/// </summary>
		public NVideoSample GetVideoSample()
		{
			HNObject hSample;
			NResult.Check(NCameraGetVideoSample(SafeHandle, out hSample));
			try
			{
				return FromHandle<NVideoSample>(hSample);
			}
			catch
			{
				hSample.Dispose();
				throw;
			}
		}

		public void ResetFocus()
		{
			NResult.Check(NCameraResetFocus(SafeHandle));
		}

		/// <summary>
		/// Returns the camera status reported by the native focus call.
		/// </summary>
		public NCameraStatus Focus()
		{
			NCameraStatus value;
			NResult.Check(NCameraFocus(SafeHandle, out value));
			return value;
		}

		/// <summary>
		/// GetObjects calls the native function for an array of handles and a count and wraps each
		/// handle as an NVideoFormat.
		/// </summary>
		public NVideoFormat[] GetStillFormats()
		{
			return GetObjects<NVideoFormat>(new GetOutArrayWithHandle(NCameraGetStillFormats));
		}

		public NVideoFormat GetCurrentStillFormat()
		{
			return GetObject<NVideoFormat>(new GetObjectWithHandle(NCameraGetCurrentStillFormat));
		}

		/// <summary>
		/// ToHandle passes the format's native handle to the native setter.
		/// </summary>
		public void SetCurrentStillFormat(NVideoFormat format)
		{
			NResult.Check(NCameraSetCurrentStillFormat(SafeHandle, ToHandle(format)));
		}

		/// <summary>
		/// Returns the camera status reported by the native still-capture call. Subscribers of
		/// StillCaptured receive the captured image through the callback.
		/// </summary>
		public NCameraStatus CaptureStill()
		{
			NCameraStatus value;
			NResult.Check(NCameraCaptureStill(SafeHandle, out value));
			return value;
		}

	    public bool IsFocusSupported
	    {
	        get
	        {
                bool value;
                NResult.Check(NCameraIsFocusSupported(SafeHandle, out value));
	            return value;
	        }
	    }

	    public bool IsFocusRegionSupported
	    {
	        get
	        {
                bool value;
                NResult.Check(NCameraIsFocusRegionSupported(SafeHandle, out value));
	            return value;
	        }
	    }

		/// <summary>
		/// The expandable converter lets property grids show the rectangle's fields.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public RectangleF? FocusRegion
	    {
	        get
	        {
	            RectangleF value;
                bool hasValue;
	            NResult.Check(NCameraGetFocusRegion(SafeHandle, out value, out hasValue));
	            // The native call reports whether a region is set through hasValue. When it is
	            // false the rectangle is ignored and null is returned.
	            return hasValue ? value : default(RectangleF?);
	        }
	        set 
	        {
	            if (value != null)
	            {
	                // The nullable's Value is copied into a local because a ref argument needs a
	                // variable, not a property result.
	                var temp = value.Value;
	                NResult.Check(NCameraSetFocusRegion(SafeHandle, ref temp));
	            }
	            else
	            {
	                // Null is sent as a null pointer through the IntPtr overload of the same entry
	                // point.
	                NResult.Check(NCameraSetFocusRegion(SafeHandle, IntPtr.Zero));
	            }
	        }
	    }

	    public bool IsStillCaptureSupported
		{
			get
			{
                bool value;
                NResult.Check(NCameraIsStillCaptureSupported(SafeHandle, out value));
				return value;
			}
		}

		public bool IsVideoSampleSupported
		{
			get
			{
                bool value;
                NResult.Check(NCameraIsVideoSampleSupported(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Uses the same wrapping scheme as CapturePreview, but with the camera's still-captured
		/// trampoline.
		/// </summary>
		public event EventHandler<NCameraStillCapturedEventArgs> StillCaptured
		{
			add
			{
				using (var hCallback = NTypes.CreateCallback(stillCapturedCallback, this, value))
				{
					NResult.Check(NCameraAddStillCaptured(SafeHandle, hCallback));
				}
			}
			remove
			{
				using (var hCallback = NTypes.CreateCallback(stillCapturedCallback, this, value))
				{
					NResult.Check(NCameraRemoveStillCaptured(SafeHandle, hCallback));
				}
			}
		}
	}

	/// <summary>
	/// Native capture device with start and stop control, media format selection and a
	/// capturing-state event; NCamera extends it.
	/// </summary>
	public class NCaptureDevice : NDevice
	{
		#region Static methods

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceTypeOf", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceTypeOf(out HNObject hValue);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceStartCapturing", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceStartCapturing(HNObject hDevice);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceStopCapturing", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceStopCapturing(HNObject hDevice);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceGetFormats", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceGetFormats(HNObject hDevice, out IntPtr arhFormats, out int formatCount);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceGetCurrentFormat", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceGetCurrentFormat(HNObject hDevice, out HNObject hFormat);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceSetCurrentFormat", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceSetCurrentFormat(HNObject hDevice, HNObject hFormat);

        [DllImport("NDevices", EntryPoint = "NCaptureDeviceIsCapturing", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceIsCapturing(HNObject hDevice, out bool value);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceGetMediaType", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceGetMediaType(HNObject hDevice, out NMediaType value);

	    [DllImport("NDevices", EntryPoint = "NCaptureDeviceAddIsCapturingChanged", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceAddIsCapturingChanged(HNObject hDevice, HNCallback hCallback);

		[DllImport("NDevices", EntryPoint = "NCaptureDeviceRemoveIsCapturingChanged", CallingConvention = CallingConvention.Winapi)]
		private static extern int NCaptureDeviceRemoveIsCapturingChanged(HNObject hDevice, HNCallback hCallback);

		#endregion

		static NCaptureDevice()
		{
            // Registers this class and its factory, along with the related managed types listed
            // after it.
            NTypeMap.Add(NCaptureDeviceTypeOf, typeof(NCaptureDevice), h => new NCaptureDevice(h), typeof(NCamera), typeof(NMicrophone), typeof(NMediaSource));
		}

        public static NType NativeType
        {
            get { return GetObject<NType>(NCaptureDeviceTypeOf, true); }
        }

		#region Constructor

		/// <summary>
		/// Internal so that derived classes and the registered factory can build instances from a
		/// native handle.
		/// </summary>
		internal NCaptureDevice(HNObject handle)
			: base(handle)
		{
		}
		#endregion

		public void StartCapturing()
		{
			NResult.Check(NCaptureDeviceStartCapturing(SafeHandle));
		}

		public void StopCapturing()
		{
			NResult.Check(NCaptureDeviceStopCapturing(SafeHandle));
		}

		/// <summary>
		/// Returns the formats the native device lists, each wrapped as an NMediaFormat.
		/// </summary>
		public NMediaFormat[] GetFormats()
		{
			return GetObjects<NMediaFormat>(new GetOutArrayWithHandle(NCaptureDeviceGetFormats));
		}

		public NMediaFormat GetCurrentFormat()
		{
			return GetObject<NMediaFormat>(new GetObjectWithHandle(NCaptureDeviceGetCurrentFormat));
		}

		/// <summary>
		/// The chosen format's handle goes to native code as-is; this class keeps no copy of the
		/// current format.
		/// </summary>
		public void SetCurrentFormat(NMediaFormat format)
		{
			NResult.Check(NCaptureDeviceSetCurrentFormat(SafeHandle, ToHandle(format)));
		}

		/// <summary>
		/// Read from native code on each access, so it reflects StartCapturing and StopCapturing
		/// without any managed flag.
		/// </summary>
		public bool IsCapturing
		{
			get
			{
                bool value;
                NResult.Check(NCaptureDeviceIsCapturing(SafeHandle, out value));
				return value;
			}
		}

		public NMediaType MediaType
		{
			get
			{
				NMediaType value;
				NResult.Check(NCaptureDeviceGetMediaType(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// Wraps the plain EventArgs handler with the callback member into a temporary handle that
		/// is disposed after the native add or remove. Like the other events, removal builds a new
		/// handle from the same delegate and this device.
		/// </summary>
		public event EventHandler<EventArgs> IsCapturingChanged
		{
			add
			{
				using (var hCallback = NTypes.CreateCallback(callback, this, value))
				{
					NResult.Check(NCaptureDeviceAddIsCapturingChanged(SafeHandle, hCallback));
				}
			}
			remove
			{
				using (var hCallback = NTypes.CreateCallback(callback, this, value))
				{
					NResult.Check(NCaptureDeviceRemoveIsCapturingChanged(SafeHandle, hCallback));
				}
			}
		}
	}
}
