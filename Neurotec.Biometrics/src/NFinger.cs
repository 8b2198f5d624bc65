using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A finger sample of a subject (NSubject.Fingers).
	/// </summary>
	public sealed class NFinger : NBiometric
	{
		[DllImport("NBiometrics")]
		private static extern int NFingerTypeOf(out HNObject hValue);

		static NFinger()
		{
			// The constructor is private, so finger wrappers are made only by this factory from
			// native handles.
			NTypeMap.Add(NFingerTypeOf, typeof(NFinger), h => new NFinger(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NFingerTypeOf, true); } }

		private NFinger(HNObject handle)
			: base(handle)
		{
		}
	}
}
