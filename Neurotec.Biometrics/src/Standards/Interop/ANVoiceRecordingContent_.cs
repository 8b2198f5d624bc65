using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANVoiceRecordingContent_
	{
		public ANAssignedVoiceIndicator assignedVoiceIndicator;

		public ANSpeakerPluralityCode speakerPlurality;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANVoiceRecordingContentCreateN(ANAssignedVoiceIndicator voiceIndicator, ANSpeakerPluralityCode speakerPlurality, HNString hComment, out ANVoiceRecordingContent_ value);

		[DllImport("NBiometrics")]
		private static extern int ANVoiceRecordingContentDispose(in ANVoiceRecordingContent_ value);

		public static ANVoiceRecordingContent ToStruct(ref ANVoiceRecordingContent_ value)
		{
			// Both codes are copied as they are; only the comment handle needs converting to a
			// managed string.
			return new ANVoiceRecordingContent(value.assignedVoiceIndicator, value.speakerPlurality, new HNString(value.hComment, false).ToString());
		}

		public static void Create(ANVoiceRecordingContent value, out ANVoiceRecordingContent_ v)
		{
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			{
				NResult.Check(ANVoiceRecordingContentCreateN(value.AssignedVoiceIndicator, value.SpeakerPlurality, (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANVoiceRecordingContent_ value)
		{
			NResult.Check(ANVoiceRecordingContentDispose(in value));
		}
	}
}
