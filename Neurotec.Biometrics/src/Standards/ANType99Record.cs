using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-99 (CBEFF biometric data) record.
	/// </summary>
	public sealed class ANType99Record : ANAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType99RecordTypeOf(out HNObject hValue);

		static ANType99Record()
		{
			// Lets a native handle be wrapped as ANType99Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType99RecordTypeOf, typeof(ANType99Record), h => new ANType99Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType99RecordTypeOf, true); } }

		private ANType99Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
