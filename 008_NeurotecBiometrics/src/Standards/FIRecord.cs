using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// An ISO/ANSI finger image record; NSubject.ToFIRecord and CbeffRecord hand it on.
	/// </summary>
	public sealed class FIRecord : NObject
	{
		public static readonly NVersion VersionIsoG3Y2019 = (NVersion)(ushort)0x0313;

		[DllImport("NBiometrics")]
		private static extern int FIRecordTypeOf(out HNObject hValue);

		static FIRecord()
		{
			NTypeMap.Add(FIRecordTypeOf, typeof(FIRecord), h => new FIRecord(h), typeof(FirFingerView), typeof(BdifTypes));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FIRecordTypeOf, true); } }

		private FIRecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
