using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-15 (palm print image) record.
	/// </summary>
	public sealed class ANType15Record : ANFPImageAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType15RecordTypeOf(out HNObject hValue);

		static ANType15Record()
		{
			// Lets a native handle be wrapped as ANType15Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType15RecordTypeOf, typeof(ANType15Record), h => new ANType15Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType15RecordTypeOf, true); } }

		private ANType15Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
