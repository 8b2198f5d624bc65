using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a scar, mark or tattoo of a Type-10 record. The native side holds it as ANSmt_.
	/// </summary>
	[Serializable]
	public struct ANSmt
	{
		private ANSmtSource _source;
		private ANTattooClass _tattooClass;
		private ANTattooSubclass _tattooSubclass;
		private string _description;

		[DllImport("NBiometrics")]
		private static extern int ANSmtTypeOf(out HNObject hValue);

		/// <summary>
		/// Pairs this struct with its native form ANSmt_ through AddDisposable.
		/// </summary>
		static ANSmt()
		{
			NTypeMap.AddDisposable(ANSmtTypeOf, typeof(ANSmt), typeof(ANSmt_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANSmtTypeOf, true); } }

		/// <summary>
		/// Values are stored unchecked, so the subclass need not fit the class here. default(ANSmt)
		/// leaves Description null and the enums at zero.
		/// </summary>
		public ANSmt(ANSmtSource source, ANTattooClass tattooClass, ANTattooSubclass tattooSubclass, string description)
		{
			_source = source;
			_tattooClass = tattooClass;
			_tattooSubclass = tattooSubclass;
			_description = description;
		}

		public ANSmtSource Source { get { return _source; } set { _source = value; } }
		public ANTattooClass TattooClass { get { return _tattooClass; } set { _tattooClass = value; } }
		public ANTattooSubclass TattooSubclass { get { return _tattooSubclass; } set { _tattooSubclass = value; } }
		public string Description { get { return _description; } set { _description = value; } }
	}
}
