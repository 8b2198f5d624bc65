using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Base of the ANSI/NIST-ITL records of tagged fields with binary data.
	/// </summary>
	public class ANAsciiBinaryRecord : ANRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANAsciiBinaryRecordTypeOf(out HNObject hValue);

		static ANAsciiBinaryRecord()
		{
			NTypeMap.Add(ANAsciiBinaryRecordTypeOf, typeof(ANAsciiBinaryRecord), h => new ANAsciiBinaryRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANAsciiBinaryRecordTypeOf, true); } }

		internal ANAsciiBinaryRecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
