/*
 * Carries a spectrum as a pair of 16-bit unsigned bounds, and registers this struct in NTypeMap
 * against the native type returned by ANSpectrumTypeOf in NBiometrics.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct ANSpectrum
	{
		#region Private fields

		private ushort _lowerBound;
		private ushort _upperBound;

		#endregion

		#region Native methods

		[DllImport("NBiometrics", EntryPoint = "ANSpectrumTypeOf")]
		private static extern int ANSpectrumTypeOf(out HNObject hValue);

		#endregion

		#region Static constructor

		static ANSpectrum()
		{
			NTypeMap.Add(new NObject.GetObjectPlain(ANSpectrumTypeOf), typeof(ANSpectrum), Array.Empty<Type>());
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(ANSpectrumTypeOf), true); }
		}

		#endregion

		#region Public properties

		public ushort LowerBound
		{
			get { return _lowerBound; }
			set { _lowerBound = value; }
		}

		public ushort UpperBound
		{
			get { return _upperBound; }
			set { _upperBound = value; }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Bounds are stored as passed: neither the constructor nor the setters check that the
		/// lower bound is at most the upper bound, so each value can be anything from 0 to 65535.
		/// </summary>
		public ANSpectrum(ushort lowerBound, ushort upperBound)
		{
			_lowerBound = lowerBound;
			_upperBound = upperBound;
		}

		#endregion
	}
}
