using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// An iris record of an NETemplate.
	/// </summary>
	public sealed class NERecord : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int NERecordTypeOf(out HNObject hValue);

		static NERecord()
		{
			NTypeMap.Add(NERecordTypeOf, typeof(NERecord), h => new NERecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NERecordTypeOf, true); } }

		private NERecord(HNObject handle)
			: base(handle)
		{
		}
	}
}
