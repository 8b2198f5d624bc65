using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-2 (user-defined descriptive text) record.
	/// </summary>
	public sealed class ANType2Record : ANAsciiRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType2RecordTypeOf(out HNObject hValue);

		static ANType2Record()
		{
			// Lets a native handle be wrapped as ANType2Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType2RecordTypeOf, typeof(ANType2Record), h => new ANType2Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType2RecordTypeOf, true); } }

		private ANType2Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
