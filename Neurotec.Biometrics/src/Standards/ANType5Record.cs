using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-5 (low-resolution binary fingerprint image) record.
	/// </summary>
	public sealed class ANType5Record : ANFImageBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType5RecordTypeOf(out HNObject hValue);

		static ANType5Record()
		{
			// Lets a native handle be wrapped as ANType5Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType5RecordTypeOf, typeof(ANType5Record), h => new ANType5Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType5RecordTypeOf, true); } }

		private ANType5Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
