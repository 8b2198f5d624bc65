using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANContentInformation_
	{
		public ANDiarizationIndicator diarizationIndicator;

		public IntPtr hAuthorityOrganization;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANContentInformationCreateN(ANDiarizationIndicator diarizationIndicator, HNString hAuthorityOrganization, HNString hComment, out ANContentInformation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANContentInformationDispose(in ANContentInformation_ value);

		public static ANContentInformation ToStruct(ref ANContentInformation_ value)
		{
			return new ANContentInformation(value.diarizationIndicator, new HNString(value.hAuthorityOrganization, false).ToString(), new HNString(value.hComment, false).ToString());
		}

		public static void Create(ANContentInformation value, out ANContentInformation_ v)
		{
			// The wrappers last only until the native create call returns; after that, only v
			// carries the data.
			using (NStringWrapper authorityOrganization = new NStringWrapper(value.AuthorityOrganization))
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			{
				NResult.Check(ANContentInformationCreateN(value.DiarizationIndicator, (HNString)authorityOrganization, (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANContentInformation_ value)
		{
			NResult.Check(ANContentInformationDispose(in value));
		}
	}
}
