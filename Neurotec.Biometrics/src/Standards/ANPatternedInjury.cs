using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a patterned injury of a Type-10 record. The native side holds it as ANPatternedInjury_.
	/// </summary>
	[Serializable]
	public struct ANPatternedInjury
	{
		private string _code;
		private string _descriptiveText;

		[DllImport("NBiometrics")]
		private static extern int ANPatternedInjuryTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANPatternedInjury_ on the first declared-constructor call or
		/// static member use.
		/// </summary>
		static ANPatternedInjury()
		{
			NTypeMap.AddDisposable(ANPatternedInjuryTypeOf, typeof(ANPatternedInjury), typeof(ANPatternedInjury_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANPatternedInjuryTypeOf, true); } }

		/// <summary>
		/// Code is a free string here. Nothing checks it against a code list or limits its length.
		/// </summary>
		public ANPatternedInjury(string code, string descriptiveText)
		{
			_code = code;
			_descriptiveText = descriptiveText;
		}

		public string Code { get { return _code; } set { _code = value; } }
		public string DescriptiveText { get { return _descriptiveText; } set { _descriptiveText = value; } }
	}
}
