using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A voice record of an NSTemplate.
	/// </summary>
	public sealed class NSRecord : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int NSRecordTypeOf(out HNObject hValue);

		static NSRecord()
		{
			// The constructor is private, so record wrappers come only from native handles.
			NTypeMap.Add(NSRecordTypeOf, typeof(NSRecord), h => new NSRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NSRecordTypeOf, true); } }

		private NSRecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
