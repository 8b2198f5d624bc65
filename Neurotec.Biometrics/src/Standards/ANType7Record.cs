using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-7 (user-defined image) record.
	/// </summary>
	public sealed class ANType7Record : ANImageBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType7RecordTypeOf(out HNObject hValue);

		static ANType7Record()
		{
			// Lets a native handle be wrapped as ANType7Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType7RecordTypeOf, typeof(ANType7Record), h => new ANType7Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType7RecordTypeOf, true); } }

		private ANType7Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
