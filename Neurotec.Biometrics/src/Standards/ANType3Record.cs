using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-3 (low-resolution grayscale fingerprint image) record.
	/// </summary>
	public sealed class ANType3Record : ANFImageBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType3RecordTypeOf(out HNObject hValue);

		static ANType3Record()
		{
			// Lets a native handle be wrapped as ANType3Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType3RecordTypeOf, typeof(ANType3Record), h => new ANType3Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType3RecordTypeOf, true); } }

		private ANType3Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
