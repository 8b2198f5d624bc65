/*
 * Mirrors a native pair of a string name and a value handle and converts between it and a managed
 * KeyValuePair of string and object. NCustomParameterDescriptor.Create uses this struct's Create
 * and Dispose as the element callbacks for its standard values array. ToStruct reads a pair back,
 * turning the name into a string and the value into a managed object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	[StructLayout(LayoutKind.Sequential)]
	public struct NNameValuePair_
	{
		/// <summary>
		/// Field order and sequential layout must match the native pair, because the struct goes to
		/// native calls by reference.
		/// </summary>
		public IntPtr hKey;
		public IntPtr hValue;

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention, CharSet = CharSet.Unicode)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NNameValuePairCreateN(HNString hKey, HNObject hValue, out NNameValuePair_ value);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention, CharSet = CharSet.Unicode)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NNameValuePairDispose([In] ref NNameValuePair_ value);

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public static KeyValuePair<string, object> ToStruct(ref NNameValuePair_ value)
		{
			string key;
			using (HNString hKey = new HNString(value.hKey, false))
				key = hKey.ToString();
			using (NValue hValue = NObject.FromHandle<NValue>(value.hValue, false, false))
			{
				return new KeyValuePair<string, object>(key, NValue.ToObject(hValue));
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		[SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediatelyAfterPInvoke", Justification = "Error is handled with NResult.Check")]
		public static void Create(KeyValuePair<string, object> value, out NNameValuePair_ v)
		{
			// The name wrapper and the NValue exist only for the native create call and are
			// disposed once it returns.
			using (NStringWrapper hKey = new NStringWrapper(value.Key))
			using (NValue hValue = NValue.FromObject(value.Value))
			{
				NResult.Check(NNameValuePairCreateN(hKey, NObject.ToHandle(hValue), out v));
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public static void Dispose(ref NNameValuePair_ value)
		{
			NResult.Check(NNameValuePairDispose(ref value));
		}
	}
}
