using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a medical device of a Type-21 record. The native side holds it as ANMedicalDevice_.
	/// </summary>
	[Serializable]
	public struct ANMedicalDevice
	{
		/// <summary>
		/// Under [Serializable] these field names are part of the stored form, so renaming one
		/// breaks earlier data.
		/// </summary>
		private string _deviceType;
		private string _deviceManufacturer;
		private string _deviceMake;
		private string _deviceModel;
		private string _deviceSerialNumber;
		private string _comment;

		[DllImport("NBiometrics")]
		private static extern int ANMedicalDeviceTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANMedicalDevice_. It runs only on the declared constructor or
		/// static member use.
		/// </summary>
		static ANMedicalDevice()
		{
			NTypeMap.AddDisposable(ANMedicalDeviceTypeOf, typeof(ANMedicalDevice), typeof(ANMedicalDevice_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANMedicalDeviceTypeOf, true); } }

		/// <summary>
		/// Six strings sit in a row here, so swapping make, model or serial number still compiles.
		/// Named arguments avoid that. None of the values is checked, and nulls are kept.
		/// </summary>
		public ANMedicalDevice(string deviceType, string deviceManufacturer, string deviceMake, string deviceModel, string deviceSerialNumber, string comment)
		{
			_deviceType = deviceType;
			_deviceManufacturer = deviceManufacturer;
			_deviceMake = deviceMake;
			_deviceModel = deviceModel;
			_deviceSerialNumber = deviceSerialNumber;
			_comment = comment;
		}

		public string DeviceType { get { return _deviceType; } set { _deviceType = value; } }
		public string DeviceManufacturer { get { return _deviceManufacturer; } set { _deviceManufacturer = value; } }
		public string DeviceMake { get { return _deviceMake; } set { _deviceMake = value; } }
		public string DeviceModel { get { return _deviceModel; } set { _deviceModel = value; } }
		public string DeviceSerialNumber { get { return _deviceSerialNumber; } set { _deviceSerialNumber = value; } }
		public string Comment { get { return _comment; } set { _comment = value; } }
	}
}
