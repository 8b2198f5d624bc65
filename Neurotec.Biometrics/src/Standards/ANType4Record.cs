using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-4 (high-resolution grayscale fingerprint image) record.
	/// </summary>
	public sealed class ANType4Record : ANFImageBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType4RecordTypeOf(out HNObject hValue);

		static ANType4Record()
		{
			// Lets a native handle be wrapped as ANType4Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType4RecordTypeOf, typeof(ANType4Record), h => new ANType4Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType4RecordTypeOf, true); } }

		private ANType4Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
