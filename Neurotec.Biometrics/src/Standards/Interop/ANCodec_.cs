using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANCodec_
	{
		public ANCodecCode codecType;

		public int samplingRate;

		public short bitDepth;

		public ANEndianCode endianCode;

		public IntPtr hNumericFormat;

		public short channelCount;

		public IntPtr hExternalCodecReference;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANCodecCreateN(ANCodecCode codecType, int samplingRate, short bitDepth, ANEndianCode endianCode, HNString hNumericFormat, short channelCount, HNString hExternalCodecReference, HNString hComment, out ANCodec_ value);

		[DllImport("NBiometrics")]
		private static extern int ANCodecDispose(in ANCodec_ value);

		public static ANCodec ToStruct(ref ANCodec_ value)
		{
			return new ANCodec(value.codecType, value.samplingRate, value.bitDepth, value.endianCode, new HNString(value.hNumericFormat, false).ToString(), value.channelCount, new HNString(value.hExternalCodecReference, false).ToString(), new HNString(value.hComment, false).ToString());
		}

		public static void Create(ANCodec value, out ANCodec_ v)
		{
			using (NStringWrapper numericFormat = new NStringWrapper(value.NumericFormat))
			using (NStringWrapper externalCodecReference = new NStringWrapper(value.ExternalCodecReference))
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			{
				// Arguments follow the native parameter order; the three string handles share a
				// type, so reordering them would compile and silently exchange their contents.
				NResult.Check(ANCodecCreateN(value.CodecType, value.SamplingRate, value.BitDepth, value.EndianCode, (HNString)numericFormat, value.ChannelCount, (HNString)externalCodecReference, (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANCodec_ value)
		{
			NResult.Check(ANCodecDispose(in value));
		}
	}
}
