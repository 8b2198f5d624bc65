/*
 * Converts ruler records between the managed ANRuler and its native struct: a measurement-units
 * enum plus three strings. Create wraps the strings only for the native create call, ToStruct
 * reads the handles back into managed strings, and Dispose passes the struct to the native dispose
 * function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANRuler_
	{
		/// <summary>
		/// The units enum is copied directly. The three strings follow as handles in make, model,
		/// form-number order.
		/// </summary>
		public ANMeasurementUnits units;
		public IntPtr hMake;
		public IntPtr hModel;
		public IntPtr hFPFormNumber;

		[DllImport("NBiometrics")]
		private static extern int ANRulerCreateN(
			ANMeasurementUnits units,
			[In] HNString hMake,
			[In] HNString hModel,
			[In] HNString hFPFormNumber,
			[Out] out ANRuler_ value);

		[DllImport("NBiometrics")]
		private static extern int ANRulerDispose(
			[In] ref ANRuler_ value);

		public static ANRuler ToStruct(ref ANRuler_ value)
		{
			return new ANRuler(
				value.units,
				new HNString(value.hMake, false).ToString(),
				new HNString(value.hModel, false).ToString(),
				new HNString(value.hFPFormNumber, false).ToString());
		}

		public static void Create(ANRuler value, out ANRuler_ v)
		{
			using (NStringWrapper m_Make = new NStringWrapper(value.Make))
			using (NStringWrapper m_Model = new NStringWrapper(value.Model))
			using (NStringWrapper m_FPFormNumber = new NStringWrapper(value.FPFormNumber))
			{
				NResult.Check(ANRulerCreateN(value.Units, m_Make, m_Model, m_FPFormNumber, out v));
			}
		}

		public static void Dispose(ref ANRuler_ value)
		{
			NResult.Check(ANRulerDispose(ref value));
		}
	}
}
