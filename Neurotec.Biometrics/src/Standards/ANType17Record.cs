using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-17 (iris image) record.
	/// </summary>
	public sealed class ANType17Record : ANImageAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType17RecordTypeOf(out HNObject hValue);

		static ANType17Record()
		{
			// Lets a native handle be wrapped as ANType17Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType17RecordTypeOf, typeof(ANType17Record), h => new ANType17Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType17RecordTypeOf, true); } }

		private ANType17Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
