/*
 * Holds the horizontal orientation, vertical orientation and scan type of an iris image as a
 * serializable value struct, and links that struct to a native type in the NBiometrics library.
 * The static constructor registers the pairing in NTypeMap before any static member runs, and
 * NativeType fetches the native type object through the same entry point.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public struct ANIrisImageProperties
	{
		#region Private fields

		private BdifIrisOrientation _horzOrientation;
		private BdifIrisOrientation _vertOrientation;
		private BdifIrisScanType _scanType;

		#endregion

		#region Native methods

		[DllImport("NBiometrics", EntryPoint = "ANIrisImagePropertiesTypeOf")]
		private static extern int ANIrisImagePropertiesTypeOf(out HNObject hValue);

		#endregion

		#region Static constructor

		static ANIrisImageProperties()
		{
			// The mapping exists once the struct type is first touched, and no further managed
			// types are listed with it.
			NTypeMap.Add(new NObject.GetObjectPlain(ANIrisImagePropertiesTypeOf), typeof(ANIrisImageProperties), Array.Empty<Type>());
		}

		#endregion

		#region Public static properties

		public static NType NativeType
		{
			get { return NObject.GetObject<NType>(new NObject.GetObjectPlain(ANIrisImagePropertiesTypeOf), true); }
		}

		#endregion

		#region Public properties

		public BdifIrisOrientation HorzOrientation
		{
			get { return _horzOrientation; }
			set { _horzOrientation = value; }
		}

		public BdifIrisOrientation VertOrientation
		{
			get { return _vertOrientation; }
			set { _vertOrientation = value; }
		}

		public BdifIrisScanType ScanType
		{
			get { return _scanType; }
			set { _scanType = value; }
		}

		#endregion

		#region Public constructors

		/// <summary>
		/// Values are stored as passed, with no range or consistency checks.
		/// </summary>
		public ANIrisImageProperties(BdifIrisOrientation horzOrientation, BdifIrisOrientation vertOrientation, BdifIrisScanType scanType)
		{
			_horzOrientation = horzOrientation;
			_vertOrientation = vertOrientation;
			_scanType = scanType;
		}

		#endregion
	}
}
