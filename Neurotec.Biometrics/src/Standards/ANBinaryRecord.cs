using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Base of the ANSI/NIST-ITL records held as fixed binary fields.
	/// </summary>
	public class ANBinaryRecord : ANRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANBinaryRecordTypeOf(out HNObject hValue);

		static ANBinaryRecord()
		{
			NTypeMap.Add(ANBinaryRecordTypeOf, typeof(ANBinaryRecord), h => new ANBinaryRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANBinaryRecordTypeOf, true); } }

		internal ANBinaryRecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
