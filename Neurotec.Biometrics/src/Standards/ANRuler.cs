using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds the ruler or scale of an image record. The native side holds it as ANRuler_.
	/// </summary>
	[Serializable]
	public struct ANRuler
	{
		private ANMeasurementUnits _units;
		private string _make;
		private string _model;
		private string _fPFormNumber;

		[DllImport("NBiometrics")]
		private static extern int ANRulerTypeOf(out HNObject hValue);

		/// <summary>
		/// Pairs this struct with its native form ANRuler_ through AddDisposable.
		/// </summary>
		static ANRuler()
		{
			NTypeMap.AddDisposable(ANRulerTypeOf, typeof(ANRuler), typeof(ANRuler_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANRulerTypeOf, true); } }

		/// <summary>
		/// Nothing is checked, so null strings are stored as given. default(ANRuler) leaves all
		/// three strings null and Units at zero.
		/// </summary>
		public ANRuler(ANMeasurementUnits units, string make, string model, string fPFormNumber)
		{
			_units = units;
			_make = make;
			_model = model;
			_fPFormNumber = fPFormNumber;
		}

		public ANMeasurementUnits Units { get { return _units; } set { _units = value; } }
		public string Make { get { return _make; } set { _make = value; } }
		public string Model { get { return _model; } set { _model = value; } }
		public string FPFormNumber { get { return _fPFormNumber; } set { _fPFormNumber = value; } }
	}
}
