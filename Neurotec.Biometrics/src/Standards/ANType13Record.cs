using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-13 (latent friction ridge image) record.
	/// </summary>
	public sealed class ANType13Record : ANFPImageAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType13RecordTypeOf(out HNObject hValue);

		static ANType13Record()
		{
			// Lets a native handle be wrapped as ANType13Record. The private constructor is only
			// reached through this factory.
			NTypeMap.Add(ANType13RecordTypeOf, typeof(ANType13Record), h => new ANType13Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType13RecordTypeOf, true); } }

		private ANType13Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
