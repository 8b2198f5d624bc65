using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANContainer_
	{
		public ANContainerCode containerCode;

		public IntPtr hExternalContainerReference;

		public IntPtr hComment;

		[DllImport("NBiometrics")]
		private static extern int ANContainerCreateN(ANContainerCode containerCode, HNString hExternalContainerReference, HNString hComment, out ANContainer_ value);

		[DllImport("NBiometrics")]
		private static extern int ANContainerDispose(in ANContainer_ value);

		public static ANContainer ToStruct(ref ANContainer_ value)
		{
			return new ANContainer(value.containerCode, new HNString(value.hExternalContainerReference, false).ToString(), new HNString(value.hComment, false).ToString());
		}

		public static void Create(ANContainer value, out ANContainer_ v)
		{
			using (NStringWrapper externalContainerReference = new NStringWrapper(value.ExternalContainerReference))
			using (NStringWrapper comment = new NStringWrapper(value.Comment))
			{
				// Both string handles share the HNString type, so swapping them here would compile
				// and silently exchange the reference and the comment.
				NResult.Check(ANContainerCreateN(value.ContainerCode, (HNString)externalContainerReference, (HNString)comment, out v));
			}
		}

		public static void Dispose(ref ANContainer_ value)
		{
			NResult.Check(ANContainerDispose(in value));
		}
	}
}
