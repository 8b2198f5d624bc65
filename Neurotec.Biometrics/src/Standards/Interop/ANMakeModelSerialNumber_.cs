/*
 * Converts make, model and serial-number records between the managed ANMakeModelSerialNumber and a
 * native struct of three string handles. Create wraps each string only for the span of the native
 * create call, ToStruct reads the three handles back into managed strings, and Dispose passes the
 * struct to the native dispose function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANMakeModelSerialNumber_
	{
		/// <summary>
		/// The handles are in make, model, serial order. The native create parameters and
		/// ToStruct's constructor arguments both rely on this same order.
		/// </summary>
		public IntPtr hMake;
		public IntPtr hModel;
		public IntPtr hSerialNumber;

		[DllImport("NBiometrics")]
		private static extern int ANMakeModelSerialNumberCreateN(
			[In] HNString hMake,
			[In] HNString hModel,
			[In] HNString hSerialNumber,
			[Out] out ANMakeModelSerialNumber_ value);

		[DllImport("NBiometrics")]
		private static extern int ANMakeModelSerialNumberDispose(
			[In] ref ANMakeModelSerialNumber_ value);

		public static ANMakeModelSerialNumber ToStruct(ref ANMakeModelSerialNumber_ value)
		{
			return new ANMakeModelSerialNumber(
				new HNString(value.hMake, false).ToString(),
				new HNString(value.hModel, false).ToString(),
				new HNString(value.hSerialNumber, false).ToString());
		}

		public static void Create(ANMakeModelSerialNumber value, out ANMakeModelSerialNumber_ v)
		{
			using (NStringWrapper m_Make = new NStringWrapper(value.Make))
			using (NStringWrapper m_Model = new NStringWrapper(value.Model))
			using (NStringWrapper m_SerialNumber = new NStringWrapper(value.SerialNumber))
			{
				NResult.Check(ANMakeModelSerialNumberCreateN(m_Make, m_Model, m_SerialNumber, out v));
			}
		}

		public static void Dispose(ref ANMakeModelSerialNumber_ value)
		{
			NResult.Check(ANMakeModelSerialNumberDispose(ref value));
		}
	}
}
