using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds how the resolution of an image record was determined. The native side holds it as ANResolutionMethod_.
	/// </summary>
	[Serializable]
	public struct ANResolutionMethod
	{
		private ANResolutionDetermination _resolutionDetermination;
		private int _scaleLength;
		private ANMeasurementUnits _scaleUnits;
		private int _pointAX;
		private int _pointAY;
		private int _pointBX;
		private int _pointBY;
		private string _comment;

		[DllImport("NBiometrics")]
		private static extern int ANResolutionMethodTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANResolutionMethod_. default(ANResolutionMethod) does not run
		/// this, but the declared constructor or NativeType does.
		/// </summary>
		static ANResolutionMethod()
		{
			NTypeMap.AddDisposable(ANResolutionMethodTypeOf, typeof(ANResolutionMethod), typeof(ANResolutionMethod_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANResolutionMethodTypeOf, true); } }

		/// <summary>
		/// Points A and B are four separate ints, so swapping an X with a Y compiles. Nothing
		/// checks the points against each other or against an image.
		/// </summary>
		public ANResolutionMethod(ANResolutionDetermination resolutionDetermination, int scaleLength, ANMeasurementUnits scaleUnits, int pointAX, int pointAY, int pointBX, int pointBY, string comment)
		{
			_resolutionDetermination = resolutionDetermination;
			// ScaleLength has no unit on its own and is read with ScaleUnits. Zero and negative
			// values are not rejected here.
			_scaleLength = scaleLength;
			_scaleUnits = scaleUnits;
			_pointAX = pointAX;
			_pointAY = pointAY;
			_pointBX = pointBX;
			_pointBY = pointBY;
			_comment = comment;
		}

		public ANResolutionDetermination ResolutionDetermination { get { return _resolutionDetermination; } set { _resolutionDetermination = value; } }
		public int ScaleLength { get { return _scaleLength; } set { _scaleLength = value; } }
		public ANMeasurementUnits ScaleUnits { get { return _scaleUnits; } set { _scaleUnits = value; } }
		public int PointAX { get { return _pointAX; } set { _pointAX = value; } }
		public int PointAY { get { return _pointAY; } set { _pointAY = value; } }
		public int PointBX { get { return _pointBX; } set { _pointBX = value; } }
		public int PointBY { get { return _pointBY; } set { _pointBY = value; } }
		public string Comment { get { return _comment; } set { _comment = value; } }
	}
}
