/*
 * Declares two serializable enums: camera status codes with fixed values, and NDeviceType, a set
 * of bit flags for device kinds that can be combined.
 */
using Neurotec.Biometrics;
using Neurotec.ComponentModel;
using Neurotec.Interop;
using System;

namespace Neurotec.Devices
{
	#region NCameraStatus

	[Serializable]
	public enum NCameraStatus
	{
		None = 0,
		Ok = 1,
		AutoFocusFailure = 2,
		LensClosed = 3,
		MirrorUp = 4,
		SensorCleaning = 5,
		SilentOperation = 6,
		StroboCharge = 7,
		NoLens = 8,
	}

	#endregion

	#region NDeviceType

	[Serializable, Flags]
	public enum NDeviceType
	{
		None = 0,
		Camera = 1 << 0,
		BiometricDevice = 1 << 1,
		FScanner = 1 << 2,
		FingerScanner = 1 << 3,
		PalmScanner = 1 << 4,
		IrisScanner = 1 << 5,
		CaptureDevice = 1 << 6,
		Microphone = 1 << 7,
		SignatureScanner = 1 << 8,
		/// <summary>
		/// 1U &lt;&lt; 31 exceeds int.MaxValue, so the unchecked cast gives int.MinValue, which
		/// sets only the top bit.
		/// </summary>
		Any = unchecked((int)(1U << 31))
	}

	#endregion
}
