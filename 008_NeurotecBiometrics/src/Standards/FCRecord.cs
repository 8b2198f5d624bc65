using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// An ISO/ANSI face image record; its face images are FcrFaceImage objects.
	/// </summary>
	public sealed class FCRecord : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int FCRecordTypeOf(out HNObject hValue);

		static FCRecord()
		{
			NTypeMap.Add(FCRecordTypeOf, typeof(FCRecord), h => new FCRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FCRecordTypeOf, true); } }

		private FCRecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
