using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Base of the ANSI/NIST-ITL records held as tagged ASCII fields.
	/// </summary>
	public class ANAsciiRecord : ANRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANAsciiRecordTypeOf(out HNObject hValue);

		static ANAsciiRecord()
		{
			NTypeMap.Add(ANAsciiRecordTypeOf, typeof(ANAsciiRecord), h => new ANAsciiRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANAsciiRecordTypeOf, true); } }

		internal ANAsciiRecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
