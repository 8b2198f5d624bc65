using System;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	///  A make-model-serial triplet.
	/// </summary>
	[System.Serializable]
	public struct ANMakeModelSerialNumber
	{
		#region Private fields

		private string _make;
		private string _model;
		private string _serialNumber;

		#endregion

		#region Native methods

		[System.Runtime.InteropServices.DllImport("NBiometrics")]
		private static extern int ANMakeModelSerialNumberTypeOf(out HNObject hValue);

		static ANMakeModelSerialNumber()
		{
			// Registers this struct with its native type so values can be converted both ways. The
			// static constructor runs once, before the type is first used.
			NTypeMap.AddDisposable(ANMakeModelSerialNumberTypeOf, typeof(ANMakeModelSerialNumber), typeof(Interop.ANMakeModelSerialNumber_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANMakeModelSerialNumberTypeOf, true); } }

		#endregion

		/// <summary>
		/// Values are stored as given with no null or length check. ANRecord declares a
		/// 50-character limit for each of the three parts, but nothing here applies it.
		/// </summary>
		public ANMakeModelSerialNumber(string make, string model, string serialNumber)
		{
			this._make = make;
			this._model = model;
			this._serialNumber = serialNumber;
		}

		#region Public properties

		/// <summary>
		/// Gets or sets an equipment make.
		/// </summary>
		public string Make
		{
			get { return _make; }
			set { _make = value; }
		}

		/// <summary>
		/// Gets or sets an equipment model.
		/// </summary>
		public string Model
		{
			get { return _model; }
			set { _model = value; }
		}

		/// <summary>
		/// Gets or sets an equipment serial number;
		/// </summary>
		public string SerialNumber
		{
			get { return _serialNumber; }
			set { _serialNumber = value; }
		}

		#endregion
	}
}
