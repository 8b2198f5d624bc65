using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// A finger segment of a FirFingerViewSegmentation.
	/// </summary>
	public sealed class FirFingerViewSegment : NObject
	{
		[DllImport("NBiometrics")]
		private static extern int FirFingerViewSegmentTypeOf(out HNObject hValue);

		static FirFingerViewSegment()
		{
			// Registers the native type with a factory, so native handles of this type are wrapped
			// as FirFingerViewSegment.
			NTypeMap.Add(FirFingerViewSegmentTypeOf, typeof(FirFingerViewSegment), h => new FirFingerViewSegment(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(FirFingerViewSegmentTypeOf, true); } }

		/// <summary>
		/// Private: instances come only from the factory registered above.
		/// </summary>
		private FirFingerViewSegment(HNObject handle)
			: base(handle)
		{
		}
	}
}
