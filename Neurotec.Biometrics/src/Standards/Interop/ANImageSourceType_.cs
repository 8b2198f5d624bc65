/*
 * Converts image source types, a BdifImageSourceType code plus a vendor string, between the
 * managed ANImageSourceType and its native struct. Create wraps the vendor string for the native
 * create call, ToStruct reads the handle back, and Dispose passes the struct to the native dispose
 * function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANImageSourceType_
	{
		/// <summary>
		/// The code is copied as it is. hVendorValue carries the accompanying vendor string as a
		/// native handle.
		/// </summary>
		public BdifImageSourceType value;
		public IntPtr hVendorValue;

		[DllImport("NBiometrics")]
		private static extern int ANImageSourceTypeCreateN(
			BdifImageSourceType value,
			[In] HNString hVendorValue,
			[Out] out ANImageSourceType_ theValue);

		[DllImport("NBiometrics")]
		private static extern int ANImageSourceTypeDispose(
			[In] ref ANImageSourceType_ value);

		public static ANImageSourceType ToStruct(ref ANImageSourceType_ value)
		{
			return new ANImageSourceType(
				value.value,
				new HNString(value.hVendorValue, false).ToString());
		}

		public static void Create(ANImageSourceType value, out ANImageSourceType_ v)
		{
			using (NStringWrapper m_VendorValue = new NStringWrapper(value.VendorValue))
			{
				NResult.Check(ANImageSourceTypeCreateN(value.Value, m_VendorValue, out v));
			}
		}

		public static void Dispose(ref ANImageSourceType_ value)
		{
			NResult.Check(ANImageSourceTypeDispose(ref value));
		}
	}
}
