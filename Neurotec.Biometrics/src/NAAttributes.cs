using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// Attributes of a signature found by the engine (NSignature.Objects).
	/// </summary>
	public sealed class NAAttributes : NBiometricAttributes
	{
		[DllImport("NBiometrics")]
		private static extern int NAAttributesTypeOf(out HNObject hValue);

		static NAAttributes()
		{
			// The constructor is private, so this factory lambda is the only way an NAAttributes
			// wrapper is made from a handle.
			NTypeMap.Add(NAAttributesTypeOf, typeof(NAAttributes), h => new NAAttributes(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(NAAttributesTypeOf, true); } }

		private NAAttributes(HNObject handle)
			: base(handle)
		{
		}
	}
}
