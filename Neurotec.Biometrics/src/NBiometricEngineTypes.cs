using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// The native type of the biometric engine module, which the engine and record types register
	/// alongside their own; the enums of NBiometricTypes (the statuses the engine's operations give) come with it.
	/// </summary>
	public static class NBiometricEngineTypes
	{
		[DllImport("NBiometrics")]
		private static extern int NBiometricEngineTypesTypeOf(out HNObject hValue);

		static NBiometricEngineTypes()
		{
			NTypeMap.Add(NBiometricEngineTypesTypeOf, typeof(NBiometricEngineTypes), typeof(NBiometricTypes));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(NBiometricEngineTypesTypeOf, true); } }
	}
}
