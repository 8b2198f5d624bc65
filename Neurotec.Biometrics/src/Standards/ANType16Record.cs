using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-16 (user-defined test image) record.
	/// </summary>
	public sealed class ANType16Record : ANImageAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType16RecordTypeOf(out HNObject hValue);

		static ANType16Record()
		{
			// Lets a native handle be wrapped as ANType16Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType16RecordTypeOf, typeof(ANType16Record), h => new ANType16Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType16RecordTypeOf, true); } }

		private ANType16Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
