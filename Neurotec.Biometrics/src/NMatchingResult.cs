using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// A result of matching a subject against another (NSubject.MatchingResults).
	/// </summary>
	public sealed class NMatchingResult : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int NMatchingResultTypeOf(out HNObject hValue);

		static NMatchingResult()
		{
			// The constructor is private, so matching results are wrapped only from native handles
			// via this factory.
			NTypeMap.Add(NMatchingResultTypeOf, typeof(NMatchingResult), h => new NMatchingResult(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NMatchingResultTypeOf, true); } }

		private NMatchingResult(HNObject handle)
			: base(handle)
		{
		}
	}
}
