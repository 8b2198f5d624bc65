/*
 * Wraps one native camera handle from the NDevices library; most members are thin P/Invoke calls
 * whose result codes pass through NResult.Check. A camera is built by the CameraCollection of a
 * CameraMan and keeps that owner until the collection clears it with ResetOwner or the camera is
 * disposed. Video formats, capture state and frames use dedicated native calls. Mirroring, gain,
 * exposure, IP settings and video-file settings are read and written as numbered parameters
 * through GetParameter and SetParameter, typed to match each property.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.DeviceManager
{
	[Obsolete("Use Neurotec.Devices.NCamera instead.")]
	public sealed class Camera : Neurotec.NObject
	{
		#region Public static methods

		[DllImport("NDevices")]
		private static extern int CameraTypeOf(out Interop.HNObject hValue);

		public static NType NativeType
		{
			get { return GetObject<NType>(CameraTypeOf, true); }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Internal so that only the owning collection, through its CameraFromHandle delegate,
		/// creates wrappers; the owner reference ties the camera to its CameraMan.
		/// </summary>
		internal Camera(Interop.HNObject handle, CameraMan owner)
			: base(handle)
		{
			this.owner = owner;
		}

		#endregion

		#region Private fields

		private CameraMan owner;

		#endregion

		#region Public methods

		/// <summary>
		/// Called by CameraCollection's CameraResetOwner delegate; once this runs, IsOwned reports
		/// false and Owner returns null.
		/// </summary>
		internal void ResetOwner()
		{
			owner = null;
		}

		/// <summary>
		/// On explicit disposal the owner is kept reachable up to this point; on both paths the
		/// owner link is cleared before the base class releases the handle.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				GC.KeepAlive(owner);
			}
			owner = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// True while an owning CameraMan is attached, that is, until ResetOwner or Dispose clears
		/// the field.
		/// </summary>
		protected override bool IsOwned
		{
			get { return owner != null; }
		}

		[DllImport("NDevices")]
		private static extern int CameraGetDevice(Interop.HNObject hCamera, out Interop.HNObject hDevice);

		[DllImport("NDevices")]
		private static extern int CameraGetIdN(Interop.HNObject hCamera, out Interop.HNString hValue);

		[DllImport("NDevices")]
		private static extern int CameraGetVideoFormats(Interop.HNObject hCamera,
			[Out] CameraVideoFormat[] videoFormats);

		[DllImport("NDevices")]
		private static extern int CameraGetVideoFormat(Interop.HNObject hCamera, out CameraVideoFormat videoFormat);

		[DllImport("NDevices")]
		private static extern int CameraSetVideoFormat(Interop.HNObject hCamera, [In] ref CameraVideoFormat videoFormat);

		[DllImport("NDevices")]
		private static extern int CameraIsCapturing(Interop.HNObject hCamera, out bool value);

		[DllImport("NDevices")]
		private static extern int CameraStartCapturing(Interop.HNObject hCamera);

		[DllImport("NDevices")]
		private static extern int CameraStopCapturing(Interop.HNObject hCamera);

		[DllImport("NDevices")]
		private static extern int CameraGetCurrentFrame(Interop.HNObject hCamera, out Interop.HNObject hImage);

		/// <summary>
		/// Gets the formats in two passes: the first native call gets a null array and the value
		/// NResult.Check returns is taken as the count; the second fills an array of that size, so
		/// a count of 3 gives a three-element array.
		/// </summary>
		public CameraVideoFormat[] GetVideoFormats()
		{
			int count = NResult.Check(CameraGetVideoFormats(SafeHandle, null));
			CameraVideoFormat[] videoFormats;
			videoFormats = new CameraVideoFormat[count];
			NResult.Check(CameraGetVideoFormats(SafeHandle, videoFormats));
			return videoFormats;
		}

		public void StartCapturing()
		{
			NResult.Check(CameraStartCapturing(SafeHandle));
		}

		public void StopCapturing()
		{
			NResult.Check(CameraStopCapturing(SafeHandle));
		}

		/// <summary>
		/// If wrapping the returned handle in an NImage throws, the handle is released before the
		/// exception is rethrown, because no wrapper has taken it over.
		/// </summary>
		public Neurotec.Images.NImage GetCurrentFrame()
		{
			Interop.HNObject hImage;

			NResult.Check(CameraGetCurrentFrame(SafeHandle, out hImage));
			try
			{
				return NObject.FromHandle<Neurotec.Images.NImage>(hImage);
			}
			catch
			{
				hImage.Dispose();
				throw;
			}
		}

		#endregion

		#region Public properties

		public CameraMan Owner
		{
			get
			{
				return owner;
			}
		}

		public Neurotec.Devices.NCamera Device
		{
			get { return GetObject<Neurotec.Devices.NCamera>(CameraGetDevice, true); }
		}

		public string Id
		{
			get { return GetString(CameraGetIdN); }
		}

		public bool IsCapturing
		{
			get
			{
				bool value;
				NResult.Check(CameraIsCapturing(SafeHandle, out value));
				return value;
			}
		}

		#region By IP camera

		/// <summary>
		/// Parameter ids passed to GetParameter and SetParameter; every property in the regions
		/// below maps to one of these constants.
		/// </summary>
		public const ushort ParameterMirrorHorizontal = 10200;
		public const ushort ParameterMirrorVertical = 10201;

		public bool MirrorHorizontal
		{
			get
			{
				return GetParameter<bool>(ParameterMirrorHorizontal);
			}
			set
			{
				SetParameter<bool>(ParameterMirrorHorizontal, value);
			}
		}
		public bool MirrorVertical
		{
			get
			{
				return GetParameter<bool>(ParameterMirrorVertical);
			}
			set
			{
				SetParameter<bool>(ParameterMirrorVertical, value);
			}
		}

		public const ushort ParameterAutomaticSettings = 10301;

		public bool AutomaticSettings
		{
			get
			{
				return GetParameter<bool>(ParameterAutomaticSettings);
			}
			set
			{
				SetParameter<bool>(ParameterAutomaticSettings, value);
			}
		}

		#endregion

		/// <summary>
		/// Each read is a fresh native query, and the setter hands the struct to the native side by
		/// reference; nothing is cached on the managed side.
		/// </summary>
		public CameraVideoFormat VideoFormat
		{
			get
			{
				CameraVideoFormat value;
				NResult.Check(CameraGetVideoFormat(SafeHandle, out value));
				return value;
			}
			set
			{
				NResult.Check(CameraSetVideoFormat(SafeHandle, ref value));
			}
		}

		/// <summary>
		/// GainMin and GainMax are read-only and describe the range reported for Gain; the setter
		/// does not check the value against them.
		/// </summary>
		public const ushort ParameterGain = 10410;
		public const ushort ParameterGainMin = 10411;
		public const ushort ParameterGainMax = 10412;

		public uint Gain
		{
			get
			{
				return GetParameter<uint>(ParameterGain);
			}
			set
			{
				SetParameter<uint>(ParameterGain, value);
			}
		}
		public uint GainMin
		{
			get
			{
				return GetParameter<uint>(ParameterGainMin);
			}
		}
		public uint GainMax
		{
			get
			{
				return GetParameter<uint>(ParameterGainMax);
			}
		}

		public const ushort ParameterExposure = 10420;
		public const ushort ParameterExposureMin = 10421;
		public const ushort ParameterExposureMax = 10422;

		public uint Exposure
		{
			get
			{
				return GetParameter<uint>(ParameterExposure);
			}
			set
			{
				SetParameter<uint>(ParameterExposure, value);
			}
		}
		public uint ExposureMin
		{
			get
			{
				return GetParameter<uint>(ParameterExposureMin);
			}
		}
		public uint ExposureMax
		{
			get
			{
				return GetParameter<uint>(ParameterExposureMax);
			}
		}

		#region IP

		/// <summary>
		/// Credentials and channel settings are stored as native string parameters; reading
		/// IpPassword returns whatever the native side gives back.
		/// </summary>
		public const ushort ParameterIpUserName = 10501;
		public const ushort ParameterIpPassword = 10502;
		public const ushort ParameterIpChannelId = 10503;
		public const ushort ParameterIpChannelName = 10504;

		public string IpUserName
		{
			get
			{
				return GetParameter<string>(ParameterIpUserName);
			}
			set
			{
				SetParameter<string>(ParameterIpUserName, value);
			}
		}
		public string IpPassword
		{
			get
			{
				return GetParameter<string>(ParameterIpPassword);
			}
			set
			{
				SetParameter<string>(ParameterIpPassword, value);
			}
		}
		public string IpChannelName
		{
			get
			{
				return GetParameter<string>(ParameterIpChannelName);
			}
			set
			{
				SetParameter<string>(ParameterIpChannelName, value);
			}
		}
		public string IpChannelId
		{
			get
			{
				return GetParameter<string>(ParameterIpChannelId);
			}
			set
			{
				SetParameter<string>(ParameterIpChannelId, value);
			}
		}

		#endregion

		#region Video file

		public const ushort ParameterVideoFileName = 10601;
		public const ushort ParameterVideoDropFrames = 10602;

		public string VideoFileName
		{
			get
			{
				return GetParameter<string>(ParameterVideoFileName);
			}
			set
			{
				SetParameter<string>(ParameterVideoFileName, value);
			}
		}
		public bool VideoDropFrames
		{
			get
			{
				return GetParameter<bool>(ParameterVideoDropFrames);
			}
			set
			{
				SetParameter<bool>(ParameterVideoDropFrames, value);
			}
		}

		#endregion

		#endregion
	}
}
