using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds an acquisition source of a Type-11, 20 or 21 record. The native side holds it as ANAcquisitionSource_.
	/// </summary>
	[Serializable]
	public struct ANAcquisitionSource
	{
		private ANAcquisitionSourceType _acquisitionSourceType;
		private string _analogToDigital;
		private string _radioTransmissionFormat;
		private string _specialCharacteristics;

		[DllImport("NBiometrics")]
		private static extern int ANAcquisitionSourceTypeOf(out HNObject hValue);

		/// <summary>
		/// Runs on the first call to the declared constructor or the first use of a static member
		/// such as NativeType. default(ANAcquisitionSource) does not run it. It registers the
		/// pairing with ANAcquisitionSource_.
		/// </summary>
		static ANAcquisitionSource()
		{
			NTypeMap.AddDisposable(ANAcquisitionSourceTypeOf, typeof(ANAcquisitionSource), typeof(ANAcquisitionSource_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANAcquisitionSourceTypeOf, true); } }

		/// <summary>
		/// No argument is checked, and null strings are kept as null.
		/// </summary>
		public ANAcquisitionSource(ANAcquisitionSourceType acquisitionSourceType, string analogToDigital, string radioTransmissionFormat, string specialCharacteristics)
		{
			_acquisitionSourceType = acquisitionSourceType;
			_analogToDigital = analogToDigital;
			_radioTransmissionFormat = radioTransmissionFormat;
			_specialCharacteristics = specialCharacteristics;
		}

		/// <summary>
		/// This is a struct, so changing a copy taken from a record or a list changes only that
		/// copy until it is stored back.
		/// </summary>
		public ANAcquisitionSourceType AcquisitionSourceType { get { return _acquisitionSourceType; } set { _acquisitionSourceType = value; } }
		public string AnalogToDigital { get { return _analogToDigital; } set { _analogToDigital = value; } }
		public string RadioTransmissionFormat { get { return _radioTransmissionFormat; } set { _radioTransmissionFormat = value; } }
		public string SpecialCharacteristics { get { return _specialCharacteristics; } set { _specialCharacteristics = value; } }
	}
}
