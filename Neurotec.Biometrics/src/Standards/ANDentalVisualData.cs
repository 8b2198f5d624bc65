using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds dental visual data of a Type-10 record. The native side holds it as ANDentalVisualData_.
	/// </summary>
	[Serializable]
	public struct ANDentalVisualData
	{
		private ANDentalImageCode _imageViewCode;
		private string _additionalDescription;
		private string _comparisonDescription;

		[DllImport("NBiometrics")]
		private static extern int ANDentalVisualDataTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANDentalVisualData_. It runs before the declared constructor
		/// or NativeType is first used, but not for default(ANDentalVisualData).
		/// </summary>
		static ANDentalVisualData()
		{
			NTypeMap.AddDisposable(ANDentalVisualDataTypeOf, typeof(ANDentalVisualData), typeof(ANDentalVisualData_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANDentalVisualDataTypeOf, true); } }

		/// <summary>
		/// ImageViewCode accepts any underlying value cast to the enum. Both descriptions are
		/// stored as given, null included.
		/// </summary>
		public ANDentalVisualData(ANDentalImageCode imageViewCode, string additionalDescription, string comparisonDescription)
		{
			_imageViewCode = imageViewCode;
			_additionalDescription = additionalDescription;
			_comparisonDescription = comparisonDescription;
		}

		public ANDentalImageCode ImageViewCode { get { return _imageViewCode; } set { _imageViewCode = value; } }
		public string AdditionalDescription { get { return _additionalDescription; } set { _additionalDescription = value; } }
		public string ComparisonDescription { get { return _comparisonDescription; } set { _comparisonDescription = value; } }
	}
}
