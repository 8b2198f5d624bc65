using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANDiaryInformation_
	{
		public uint segmentIdentifier;

		public IntPtr hTrackChannelList;

		public ulong relativeStartTime;

		public ulong relativeEndTime;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANDiaryInformationCreateN(uint segmentIdentifier, HNObject hTrackChannelList, ulong relativeStartTime, ulong relativeEndTime, HNString hComment, out ANDiaryInformation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANDiaryInformationDispose(in ANDiaryInformation_ value);

		public static ANDiaryInformation ToStruct(ref ANDiaryInformation_ value)
		{
			// A null wrapper from FromHandle gives a null channel list rather than an empty array;
			// the wrapper is disposed only after ToUInt16Array has copied the values.
			using (NArray trackChannelList = NObject.FromHandle<NArray>(value.hTrackChannelList, false, false))
			{
				return new ANDiaryInformation(value.segmentIdentifier, trackChannelList?.ToUInt16Array(), value.relativeStartTime, value.relativeEndTime, new HNString(value.hComment, false).ToString());
			}
		}

		public static void Create(ANDiaryInformation value, out ANDiaryInformation_ v)
		{
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			using (NArray trackChannelList = NArray.FromArray(value.TrackChannelList))
			{
				NResult.Check(ANDiaryInformationCreateN(value.SegmentIdentifier, NArray.ToHandle(trackChannelList), value.RelativeStartTime, value.RelativeEndTime, (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANDiaryInformation_ value)
		{
			NResult.Check(ANDiaryInformationDispose(in value));
		}
	}
}
