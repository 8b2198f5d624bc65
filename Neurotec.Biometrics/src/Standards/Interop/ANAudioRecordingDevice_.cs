using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANAudioRecordingDevice_
	{
		public IntPtr hDescriptiveText;

		public IntPtr hMake;

		public IntPtr hModel;

		public IntPtr hSerialNumber;

		[DllImport("NBiometrics")]
		private static extern int ANAudioRecordingDeviceCreateN(HNString hDescriptiveText, HNString hMake, HNString hModel, HNString hSerialNumber, out ANAudioRecordingDevice_ value);

		[DllImport("NBiometrics")]
		private static extern int ANAudioRecordingDeviceDispose(in ANAudioRecordingDevice_ value);

		public static ANAudioRecordingDevice ToStruct(ref ANAudioRecordingDevice_ value)
		{
			return new ANAudioRecordingDevice(new HNString(value.hDescriptiveText, false).ToString(), new HNString(value.hMake, false).ToString(), new HNString(value.hModel, false).ToString(), new HNString(value.hSerialNumber, false).ToString());
		}

		public static void Create(ANAudioRecordingDevice value, out ANAudioRecordingDevice_ v)
		{
			// The four wrappers are disposed when the block ends, right after the native call
			// returns, so only the struct written to v outlives this method.
			using (NStringWrapper descriptiveText = new NStringWrapper(value.DescriptiveText))
			using (NStringWrapper make = new NStringWrapper(value.Make))
			using (NStringWrapper model = new NStringWrapper(value.Model))
			using (NStringWrapper serialNumber = new NStringWrapper(value.SerialNumber))
			{
				NResult.Check(ANAudioRecordingDeviceCreateN((HNString)descriptiveText, (HNString)make, (HNString)model, (HNString)serialNumber, out v));
			}
		}

		public static void Dispose(ref ANAudioRecordingDevice_ value)
		{
			NResult.Check(ANAudioRecordingDeviceDispose(in value));
		}
	}
}
