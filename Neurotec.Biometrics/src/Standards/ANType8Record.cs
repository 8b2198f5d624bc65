using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-8 (signature image or pen vectors) record.
	/// </summary>
	public sealed class ANType8Record : ANBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType8RecordTypeOf(out HNObject hValue);

		static ANType8Record()
		{
			// Lets a native handle be wrapped as ANType8Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType8RecordTypeOf, typeof(ANType8Record), h => new ANType8Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType8RecordTypeOf, true); } }

		private ANType8Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
