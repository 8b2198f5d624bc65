using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics
{
	/// <summary>
	/// The schema of the biographic data kept with each subject (NBiometricEngine.BiographicDataSchema).
	/// </summary>
	public sealed class NBiographicDataSchema : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int NBiographicDataSchemaTypeOf(out HNObject hValue);

		static NBiographicDataSchema()
		{
			// Pairs the native type with the only path to the private constructor, so schema
			// wrappers are built solely from native handles.
			NTypeMap.Add(NBiographicDataSchemaTypeOf, typeof(NBiographicDataSchema), h => new NBiographicDataSchema(h));
		}

		/// <summary>
		/// The true argument is passed as the caching flag to GetObject.
		/// </summary>
		public static new NType NativeType { get { return NObject.GetObject<NType>(NBiographicDataSchemaTypeOf, true); } }

		private NBiographicDataSchema(HNObject handle)
			: base(handle)
		{
		}
	}
}
