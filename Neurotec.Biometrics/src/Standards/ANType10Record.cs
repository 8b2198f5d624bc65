using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A Type-10 (face and scar, mark, tattoo image) record.
	/// </summary>
	public sealed class ANType10Record : ANImageAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANType10RecordTypeOf(out HNObject hValue);

		static ANType10Record()
		{
			// Lets a native handle be wrapped as ANType10Record. The private constructor below is
			// only reached through this factory.
			NTypeMap.Add(ANType10RecordTypeOf, typeof(ANType10Record), h => new ANType10Record(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANType10RecordTypeOf, true); } }

		private ANType10Record(HNObject handle)
			: base(handle)
		{
		}
	}
}
