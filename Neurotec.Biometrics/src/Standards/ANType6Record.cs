using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-6 (high-resolution binary fingerprint image) record.
	/// </summary>
	public sealed class ANType6Record : ANFImageBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType6RecordTypeOf(out HNObject hValue);

		static ANType6Record()
		{
			// Lets a native handle be wrapped as ANType6Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType6RecordTypeOf, typeof(ANType6Record), h => new ANType6Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType6RecordTypeOf, true); } }

		private ANType6Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
