using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// The native type of the BDIF standards module, which the AN, FMC and FCR types register
	/// alongside their own.
	/// </summary>
	public static class BdifTypes
	{
		[DllImport("NBiometrics")]
		private static extern int BdifTypesTypeOf(out HNObject hValue);

		static BdifTypes()
		{
			NTypeMap.Add(BdifTypesTypeOf, typeof(BdifTypes));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(BdifTypesTypeOf, true); } }
	}
}
