using System;
using System.Runtime.InteropServices;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Static entry point for NBiometrics library version details.
	/// </summary>
	public static class NBiometrics
	{
		#region Native methods

		[DllImport("NBiometrics", CharSet = CharSet.Auto)]
		private static extern int NBiometricsGetInfo(IntPtr value);

		#endregion

		public static NLibraryInfo GetInfo()
		{
			return NLibraryInfo.Retrieve(NBiometricsGetInfo);
		}
	}
}
