using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// An iris image of an IIRecord.
	/// </summary>
	public sealed class IirIrisImage : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int IirIrisImageTypeOf(out HNObject hValue);

		static IirIrisImage()
		{
			// Registers the native type with a factory, so native handles of this type are wrapped
			// as IirIrisImage.
			NTypeMap.Add(IirIrisImageTypeOf, typeof(IirIrisImage), h => new IirIrisImage(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(IirIrisImageTypeOf, true); } }

		private IirIrisImage(HNObject handle)
			: base(handle)
		{
		}
	}
}
