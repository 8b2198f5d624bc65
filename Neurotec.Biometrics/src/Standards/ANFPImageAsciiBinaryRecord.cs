using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Base of the tagged-field friction ridge image records (Types 13, 14, 15): the pixel scale and its units.
	/// </summary>
	public class ANFPImageAsciiBinaryRecord : ANImageAsciiBinaryRecord
	{
		[DllImport("NBiometrics")]
		private static extern int ANFPImageAsciiBinaryRecordTypeOf(out HNObject hValue);

		[DllImport("NBiometrics")]
		private static extern int ANFPImageAsciiBinaryRecordGetScaleUnits(HNObject hRecord, out BdifScaleUnits value);

		[DllImport("NBiometrics")]
		private static extern int ANFPImageAsciiBinaryRecordGetHorzPixelScale(HNObject hRecord, out int value);

		[DllImport("NBiometrics")]
		private static extern int ANFPImageAsciiBinaryRecordGetVertPixelScale(HNObject hRecord, out int value);

		/// <summary>
		/// Registers a factory so that a native handle of this type is wrapped as
		/// ANFPImageAsciiBinaryRecord rather than as its base class.
		/// </summary>
		static ANFPImageAsciiBinaryRecord()
		{
			NTypeMap.Add(ANFPImageAsciiBinaryRecordTypeOf, typeof(ANFPImageAsciiBinaryRecord), h => new ANFPImageAsciiBinaryRecord(h));
		}

		public static new NType NativeType { get { return NObject.GetObject<NType>(ANFPImageAsciiBinaryRecordTypeOf, true); } }

		/// <summary>
		/// Internal: instances come from the factory above or from derived classes.
		/// </summary>
		internal ANFPImageAsciiBinaryRecord(HNObject handle)
			: base(handle)
		{
		}

		/// <summary>
		/// Each read of these properties is a native call through SafeHandle, so cache the value in
		/// loops. A failing call surfaces through NResult.Check instead of returning a value.
		/// </summary>
		public BdifScaleUnits ScaleUnits
		{
			get
			{
				BdifScaleUnits value;
				NResult.Check(ANFPImageAsciiBinaryRecordGetScaleUnits(SafeHandle, out value));
				return value;
			}
		}

		/// <summary>
		/// This is a bare number. It carries a unit only together with ScaleUnits.
		/// </summary>
		public int HorzPixelScale
		{
			get
			{
				int value;
				NResult.Check(ANFPImageAsciiBinaryRecordGetHorzPixelScale(SafeHandle, out value));
				return value;
			}
		}

		public int VertPixelScale
		{
			get
			{
				int value;
				NResult.Check(ANFPImageAsciiBinaryRecordGetVertPixelScale(SafeHandle, out value));
				return value;
			}
		}
	}
}
