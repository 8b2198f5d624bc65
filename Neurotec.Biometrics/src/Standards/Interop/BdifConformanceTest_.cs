/*
 * Native-layout mirror of a conformance test record, converted to and from the managed
 * BdifConformanceTest through the NBiometrics library. ToStruct reads the three string handles
 * into managed strings. Create wraps the managed strings and has the native side fill a new
 * struct. Dispose passes the struct back to the native side, and each native call's result goes
 * through NResult.Check.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	public struct BdifConformanceTest_
	{
		/// <summary>
		/// Field order fixes the sequential layout passed by ref to the native calls, so reordering
		/// fields changes what they read.
		/// </summary>
		public IntPtr hTest;
		public Int32 fieldIndex;
		public IntPtr hfieldName;
		public BdifConformanceTestLevel level;
		public BdifConformanceTestResult result;
		public IntPtr hResultMessage;

		[DllImport("NBiometrics")]
		private static extern int BdifConformanceTestCreateN(HNString hTest, Int32 fieldIndex, HNString hFieldName, BdifConformanceTestLevel level, BdifConformanceTestResult result, HNString hResultMessage, out BdifConformanceTest_ value);
		[DllImport("NBiometrics")]
		private static extern int BdifConformanceTestDispose([In] ref BdifConformanceTest_ value);

		public static BdifConformanceTest ToStruct(ref BdifConformanceTest_ value)
		{
			return new BdifConformanceTest(new HNString(value.hTest, false).ToString(), value.fieldIndex, new HNString(value.hfieldName, false).ToString(), value.level, value.result, new HNString(value.hResultMessage, false).ToString());
		}

		public static void Create(BdifConformanceTest value, out BdifConformanceTest_ v)
		{
			// The three wrappers stay alive until the native create call returns, because the
			// using blocks close only after that statement.
			using (NStringWrapper test = new NStringWrapper(value.Test))
			using (NStringWrapper fieldName = new NStringWrapper(value.FieldName))
			using (NStringWrapper resultMessage = new NStringWrapper(value.ResultMessage))
				NResult.Check(BdifConformanceTestCreateN((HNString)test, value.FieldIndex, (HNString)fieldName, value.Level, value.Result, (HNString)resultMessage, out v));
		}

		public static void Dispose(ref BdifConformanceTest_ value)
		{
			NResult.Check(BdifConformanceTestDispose(ref value));
		}
	}
}
