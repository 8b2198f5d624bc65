using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Describes a type of ANSI/NIST-ITL record; a record gives its own through ANRecord.RecordType.
	/// </summary>
	public sealed class ANRecordType : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int ANRecordTypeTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANRecordTypeGetNumber(HNObject hRecordType, out int value);

		static ANRecordType()
		{
			NTypeMap.Add(ANRecordTypeTypeOf, typeof(ANRecordType), h => new ANRecordType(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANRecordTypeTypeOf, true); } }

		/// <summary>
		/// Private: instances come only from the factory registered above, when native code returns
		/// a record type handle.
		/// </summary>
		private ANRecordType(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// This is read from native code on every access and checked by NResult.Check.
		/// </summary>
		public int Number
		{
			get
			{
				int value;
				NResult.Check(ANRecordTypeGetNumber(SafeHandle, out value));
				return value;
			}
		}
	}
}
