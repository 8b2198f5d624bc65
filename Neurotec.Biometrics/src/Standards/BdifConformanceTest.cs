/*
 * Carries the outcome of one conformance check: the test, the field it concerns by index and name,
 * a level, a result and a message. Outside code can only read it, because every property has only
 * a getter and the constructor is the one place that sets the fields. The static constructor
 * registers it with NTypeMap through AddDisposable, together with the companion
 * BdifConformanceTest_ interop type.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct BdifConformanceTest
	{
		#region Private fields

		private string test;
		private int fieldIndex;
		private string fieldName;
		private BdifConformanceTestLevel level;
		private BdifConformanceTestResult result;
		private string resultMessage;

		#region Interop

		static BdifConformanceTest()
		{
			NTypeMap.AddDisposable(BdifConformanceTestTypeOf, typeof(BdifConformanceTest), typeof(BdifConformanceTest_));
		}

		[DllImport("NBiometrics")]
		private static extern int BdifConformanceTestTypeOf(out HNObject hValue);

		#endregion

		#endregion

		#region Public properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(BdifConformanceTestTypeOf, true); }
		}

		public string Test
		{
			get { return test; }
		}

		public int FieldIndex
		{
			get { return fieldIndex; }
		}

		public string FieldName
		{
			get { return fieldName; }
		}

		public BdifConformanceTestLevel Level
		{
			get { return level; }
		}

		public BdifConformanceTestResult Result
		{
			get { return result; }
		}

		public string ResultMessage
		{
			get { return resultMessage; }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// No argument is checked, so null strings and any field index, including negative ones,
		/// are stored as given.
		/// </summary>
		public BdifConformanceTest(string test, int fieldIndex, string fieldName, BdifConformanceTestLevel level,
			BdifConformanceTestResult result, string resultMessage)
		{
			this.test = test;
			this.fieldIndex = fieldIndex;
			this.fieldName = fieldName;
			this.level = level;
			this.result = result;
			this.resultMessage = resultMessage;
		}

		#endregion
	}
}
