/*
 * Mirrors a native audio-information struct field for field and converts it in both directions.
 * Create wraps the managed strings, has the native library fill v, and checks the returned status.
 * ToStruct copies the native fields back into a managed value, and Dispose hands a struct filled
 * by Create back to the library.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	/// <summary>
	/// Sequential layout ties field order to the native struct, so adding, removing or reordering
	/// fields changes what the marshaller reads and writes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANAudioInformation_
	{
		public ANProcessingIndicator indicator;

		public IntPtr hAuthorityOrganization;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANAudioInformationCreateN(ANProcessingIndicator indicator, HNString hAuthorityOrganization, HNString hComment, out ANAudioInformation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANAudioInformationDispose(in ANAudioInformation_ value);

		public static ANAudioInformation ToStruct(ref ANAudioInformation_ value)
		{
			return new ANAudioInformation(value.indicator, new HNString(value.hAuthorityOrganization, false).ToString(), new HNString(value.hComment, false).ToString());
		}

		public static void Create(ANAudioInformation value, out ANAudioInformation_ v)
		{
			using (NStringWrapper authorityOrganization = new NStringWrapper(value.AuthorityOrganization))
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			{
				NResult.Check(ANAudioInformationCreateN(value.Indicator, (HNString)authorityOrganization, (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANAudioInformation_ value)
		{
			NResult.Check(ANAudioInformationDispose(in value));
		}
	}
}
