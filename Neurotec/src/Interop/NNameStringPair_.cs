/*
 * Mirrors a native pair of two string handles and converts between it and a managed KeyValuePair
 * of strings. Create wraps both strings and calls the native create function, ToStruct reads each
 * handle as a string, and Dispose passes the struct back to the native library for release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public struct NNameStringPair_
	{
		/// <summary>
		/// Field order and sequential layout must match the native pair, because the struct is
		/// passed to native calls by reference.
		/// </summary>
		public IntPtr hKey;
		public IntPtr hValue;

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention, CharSet = CharSet.Unicode)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NNameStringPairCreateN(HNString hKey, HNString hValue, out NNameStringPair_ value);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention, CharSet = CharSet.Unicode)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NNameStringPairDispose([In] ref NNameStringPair_ value);

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public static KeyValuePair<string, string> ToStruct(ref NNameStringPair_ value)
		{
			string key;
			// Each handle is wrapped only long enough to read its text. The value handle is read
			// the same way as the key, under the name hKey.
			using (HNString hKey = new HNString(value.hKey, false))
				key = hKey.ToString();
			string val;
			using (HNString hKey = new HNString(value.hValue, false))
				val = hKey.ToString();
			return new KeyValuePair<string, string>(key, val);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		[SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediatelyAfterPInvoke", Justification = "Error is handled with NResult.Check")]
		public static void Create(KeyValuePair<string, string> value, out NNameStringPair_ v)
		{
			using (NStringWrapper hKey = new NStringWrapper(value.Key))
			using (NStringWrapper hValue = new NStringWrapper(value.Value))
			{
				NResult.Check(NNameStringPairCreateN(hKey, hValue, out v));
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public static void Dispose(ref NNameStringPair_ value)
		{
			NResult.Check(NNameStringPairDispose(ref value));
		}
	}
}
