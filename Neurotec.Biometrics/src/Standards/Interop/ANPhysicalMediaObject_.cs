using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANPhysicalMediaObject_
	{
		public IntPtr hMediaTypeDescription;

		public double recordingSpeed;

		public IntPtr hRecordingSpeedUnits;

		public IntPtr hEqualizationDescription;

		/// <summary>
		/// trackCount is carried separately from hSpeakerTrackList, and nothing in these
		/// conversions compares the count with the list length.
		/// </summary>
		public short trackCount;

		public IntPtr hSpeakerTrackList;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANPhysicalMediaObjectCreateN(HNString hMediaTypeDescription, double recordingSpeed, HNString hrecordingSpeedUnits, HNString hEqualizationDescription, short trackCount, HNObject hSpeakerTrackList, HNString hComment, out ANPhysicalMediaObject_ value);

		[DllImport("NBiometrics")]
		private static extern int ANPhysicalMediaObjectDispose(in ANPhysicalMediaObject_ value);

		public static ANPhysicalMediaObject ToStruct(ref ANPhysicalMediaObject_ value)
		{
			// When FromHandle yields null, the speaker track list is null in the result; otherwise
			// its values are copied out before the wrapper is disposed.
			using (NArray speakerTrackList = NObject.FromHandle<NArray>(value.hSpeakerTrackList, false, false))
			{
				return new ANPhysicalMediaObject(new HNString(value.hMediaTypeDescription, false).ToString(), value.recordingSpeed, new HNString(value.hRecordingSpeedUnits, false).ToString(), new HNString(value.hEqualizationDescription, false).ToString(), value.trackCount, speakerTrackList?.ToUInt16Array(), new HNString(value.hComment, false).ToString());
			}
		}

		public static void Create(ANPhysicalMediaObject value, out ANPhysicalMediaObject_ v)
		{
			using (NStringWrapper mediaTypeDescription = new NStringWrapper(value.MediaTypeDescription))
			using (NStringWrapper recordingSpeedUnits = new NStringWrapper(value.RecordingSpeedUnits))
			using (NStringWrapper equalizationDescription = new NStringWrapper(value.EqualizationDescription))
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			using (NArray speakerTrackList = NArray.FromArray(value.SpeakerTrackList))
			{
				// The native create takes the units string between the speed and the equalization
				// string; these adjacent string handles would swap silently if reordered.
				NResult.Check(ANPhysicalMediaObjectCreateN((HNString)mediaTypeDescription, value.RecordingSpeed, (HNString)recordingSpeedUnits, (HNString)equalizationDescription, value.TrackCount, NArray.ToHandle(speakerTrackList), (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANPhysicalMediaObject_ value)
		{
			NResult.Check(ANPhysicalMediaObjectDispose(in value));
		}
	}
}
