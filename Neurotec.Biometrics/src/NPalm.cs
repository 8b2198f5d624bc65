using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A palm sample of a subject (NSubject.Palms).
	/// </summary>
	public sealed class NPalm : NBiometric
	{
		[DllImport("NBiometrics")]
		private static extern int NPalmTypeOf(out HNObject hValue);

		static NPalm()
		{
			NTypeMap.Add(NPalmTypeOf, typeof(NPalm), h => new NPalm(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NPalmTypeOf, true); } }

		private NPalm(HNObject handle)
			: base(handle)
		{
		}
	}
}
