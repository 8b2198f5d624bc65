/*
 * Mirrors a native key/value pair of two value handles and converts between it and a managed
 * KeyValuePair of objects. Create boxes both sides into NValue objects and asks the native library
 * to build the pair. ToStruct reads both handles back as managed objects, and Dispose hands the
 * struct back to the native library for release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Neurotec.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public struct NKeyValuePair_
	{
		/// <summary>
		/// Field order and sequential layout must match the native pair, because the struct is
		/// passed to native calls by reference.
		/// </summary>
		public IntPtr hKey;
		public IntPtr hValue;

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NKeyValuePairCreate(HNObject hKey, HNObject hValue, out NKeyValuePair_ value);

		[DllImport(NCore.NCoreDll, CallingConvention = NTypes.CallingConvention)]
		[SuppressMessage("Microsoft.Interoperability", "CA1415:DeclarePInvokesCorrectly", Justification = "Interop")]
		private static extern int NKeyValuePairDispose([In] ref NKeyValuePair_ value);

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public static KeyValuePair<object, object> ToStruct(ref NKeyValuePair_ value)
		{
			using (NValue hKey = NObject.FromHandle<NValue>(value.hKey, false, false))
			using (NValue hValue = NObject.FromHandle<NValue>(value.hValue, false, false))
			{
				return new KeyValuePair<object, object>(NValue.ToObject(hKey), NValue.ToObject(hValue));
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		[SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediatelyAfterPInvoke", Justification = "Error is handled with NResult.Check")]
		public static void Create(KeyValuePair<object, object> value, out NKeyValuePair_ v)
		{
			using (NValue hKey = NValue.FromObject(value.Key))
			using (NValue hValue = NValue.FromObject(value.Value))
			{
				// The temporary NValue wrappers are disposed as soon as the native create call
				// returns.
				NResult.Check(NKeyValuePairCreate(NObject.ToHandle(hKey), NObject.ToHandle(hValue), out v));
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public static void Dispose(ref NKeyValuePair_ value)
		{
			NResult.Check(NKeyValuePairDispose(ref value));
		}
	}
}
