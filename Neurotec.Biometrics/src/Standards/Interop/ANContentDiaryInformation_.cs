using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANContentDiaryInformation_
	{
		public uint segmentIdentifier;

		public IntPtr hTrackChannelList;

		public ulong relativeStartTime;

		public ulong relativeEndTime;

		public IntPtr hComment;

		/// <summary>
		/// Each has flag pairs with the long that follows it; the long matters only when its flag
		/// is true, and ToStruct ignores it otherwise.
		/// </summary>
		public bool hasTaggedDate;

		public long taggedDate;

		public bool hasTaggedStartTime;

		public long taggedStartTime;

		public bool hasTaggedEndTime;

		public long taggedEndTime;

		public bool hasOriginalRecordingDate;

		public long originalRecordingDate;

		public bool hasSegmentRecordingStartTime;

		public long segmentRecordingStartTime;

		public bool hasSegmentRecordingEndTime;

		public long segmentRecordingEndTime;

		public IntPtr hTimeSourceDescription;

		public IntPtr hTimingComment;

		[DllImport("NBiometrics")]
		private static extern int ANContentDiaryInformationCreateInternal(uint segmentIdentifier, HNObject hTrackChannelList, ulong relativeStartTime, ulong relativeEndTime, HNString hComment, bool hasTaggedDate, long taggedDate, bool hasTaggedStartTime, long taggedStartTime, bool hasTaggedEndTime, long taggedEndTime, bool hasOriginalRecordingDate, long originalRecordingDate, bool hasSegmentRecordingStartTime, long segmentRecordingStartTime, bool hasSegmentRecordingEndTime, long segmentRecordingEndTime, HNString hTimeSourceDescription, HNString hTimingComment, out ANContentDiaryInformation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANContentDiaryInformationDispose(in ANContentDiaryInformation_ value);

		public static ANContentDiaryInformation ToStruct(ref ANContentDiaryInformation_ value)
		{
			// The stored long is read as DateTime ticks and labelled Utc. For example,
			// hasTaggedDate false yields null whatever taggedDate holds, while true with 0 ticks
			// yields DateTime.MinValue.
			DateTime? taggedDate = value.hasTaggedDate ? new DateTime(value.taggedDate, DateTimeKind.Utc) : (DateTime?)null;
			DateTime? taggedStartTime = value.hasTaggedStartTime ? new DateTime(value.taggedStartTime, DateTimeKind.Utc) : (DateTime?)null;
			DateTime? taggedEndTime = value.hasTaggedEndTime ? new DateTime(value.taggedEndTime, DateTimeKind.Utc) : (DateTime?)null;
			DateTime? originalRecordingDate = value.hasOriginalRecordingDate ? new DateTime(value.originalRecordingDate, DateTimeKind.Utc) : (DateTime?)null;
			DateTime? segmentRecordingStartTime = value.hasSegmentRecordingStartTime ? new DateTime(value.segmentRecordingStartTime, DateTimeKind.Utc) : (DateTime?)null;
			DateTime? segmentRecordingEndTime = value.hasSegmentRecordingEndTime ? new DateTime(value.segmentRecordingEndTime, DateTimeKind.Utc) : (DateTime?)null;
			// The array wrapper is created over the native handle and disposed at block end, after
			// ToUInt16Array has copied its contents out; when FromHandle yields null the channel
			// list becomes null.
			using (NArray trackChannelList = NObject.FromHandle<NArray>(value.hTrackChannelList, false, false))
			{
				return new ANContentDiaryInformation(value.segmentIdentifier, trackChannelList?.ToUInt16Array(), value.relativeStartTime, value.relativeEndTime, new HNString(value.hComment, false).ToString(), taggedDate, taggedStartTime, taggedEndTime, originalRecordingDate, segmentRecordingStartTime, segmentRecordingEndTime, new HNString(value.hTimeSourceDescription, false).ToString(), new HNString(value.hTimingComment, false).ToString());
			}
		}

		public static void Create(ANContentDiaryInformation value, out ANContentDiaryInformation_ v)
		{
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			using (NStringWrapper timeSourceDescription = new NStringWrapper(value.TimeSourceDescription))
			using (NStringWrapper timingComment = new NStringWrapper(value.TimingComment))
			using (NArray trackChannelList = NArray.FromArray(value.TrackChannelList))
			{
				bool hasTaggedDate = value.TaggedDate.HasValue;
				// An absent value sends -1 with its flag false. A present one sends its Ticks
				// unchanged, with no kind conversion, so a round trip through ToStruct keeps the
				// tick count but reports the kind as Utc.
				long taggedDate = !value.TaggedDate.HasValue ? -1 : value.TaggedDate.Value.Ticks;
				bool hasTaggedStartTime = value.TaggedStartTime.HasValue;
				long taggedStartTime = !value.TaggedStartTime.HasValue ? -1 : value.TaggedStartTime.Value.Ticks;
				bool hasTaggedEndTime = value.TaggedEndTime.HasValue;
				long taggedEndTime = !value.TaggedEndTime.HasValue ? -1 : value.TaggedEndTime.Value.Ticks;
				bool hasOriginalRecordingDate = value.OriginalRecordingDate.HasValue;
				long originalRecordingDate = !value.OriginalRecordingDate.HasValue ? -1 : value.OriginalRecordingDate.Value.Ticks;
				bool hasSegmentRecordingStartTime = value.SegmentRecordingStartTime.HasValue;
				long segmentRecordingStartTime = !value.SegmentRecordingStartTime.HasValue ? -1 : value.SegmentRecordingStartTime.Value.Ticks;
				bool hasSegmentRecordingEndTime = value.SegmentRecordingEndTime.HasValue;
				long segmentRecordingEndTime = !value.SegmentRecordingEndTime.HasValue ? -1 : value.SegmentRecordingEndTime.Value.Ticks;
				// The six flag-and-ticks pairs are positionally alike, so reordering arguments
				// here would attach a time to the wrong field without a compile error.
				NResult.Check(ANContentDiaryInformationCreateInternal(value.SegmentIdentifier, NArray.ToHandle(trackChannelList), value.RelativeStartTime, value.RelativeEndTime, (HNString)comment, hasTaggedDate, taggedDate, hasTaggedStartTime, taggedStartTime, hasTaggedEndTime, taggedEndTime, hasOriginalRecordingDate, originalRecordingDate, hasSegmentRecordingStartTime, segmentRecordingStartTime, hasSegmentRecordingEndTime, segmentRecordingEndTime, (HNString)timeSourceDescription, (HNString)timingComment, out v));
			}
		}

		public static void Dispose(ref ANContentDiaryInformation_ value)
		{
			NResult.Check(ANContentDiaryInformationDispose(in value));
		}
	}
}
