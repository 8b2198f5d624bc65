/*
 * Returns library information for NMedia by handing the native NMediaGetInfo entry point to
 * NLibraryInfo.Retrieve.
 */
using System;
using System.Runtime.InteropServices;

namespace Neurotec.Video
{
	[Obsolete("Use Neurotec.Media.NMedia instead.")]
	public static class NVideo
	{
		#region Native methods

		[DllImport("NMedia", CharSet = CharSet.Auto)]
		private static extern int NMediaGetInfo(IntPtr value);

		#endregion

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(NMediaGetInfo);
		}
	}
}
