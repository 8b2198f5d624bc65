using System;
using System.Runtime.InteropServices;
using Neurotec.Biometrics.Standards.Interop;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Holds a geographic location of a record. The native side holds it as ANGeographicLocation_.
	/// </summary>
	[Serializable]
	public struct ANGeographicLocation
	{
		/// <summary>
		/// Only the time, the degrees and the elevation can be null. Minutes, seconds, easting and
		/// northing have no null state, so an unset value reads as zero, the same as a real zero.
		/// </summary>
		private DateTime? _universalTimeEntry;
		private double? _latitudeDegree;
		private double _latitudeMinute;
		private double _latitudeSecond;
		private double? _longitudeDegree;
		private double _longitudeMinute;
		private double _longitudeSecond;
		private double? _elevation;
		/// <summary>
		/// Any underlying value cast to the enum is accepted here.
		/// </summary>
		private ANGeographicCoordinateSystem _geodeticDatumCode;
		private string _otherGeodeticDatumCode;
		private string _utmZone;
		private int _utmEasting;
		private int _utmNorthing;
		private string _referenceText;
		private string _otherSystemId;
		private string _otherSystemValue;

		[DllImport("NBiometrics")]
		private static extern int ANGeographicLocationTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers the pairing with ANGeographicLocation_. default(ANGeographicLocation) does not
		/// trigger it.
		/// </summary>
		static ANGeographicLocation()
		{
			NTypeMap.AddDisposable(ANGeographicLocationTypeOf, typeof(ANGeographicLocation), typeof(ANGeographicLocation_));
		}

		public static NType NativeType { get { return NObject.GetObject<NType>(ANGeographicLocationTypeOf, true); } }

		/// <summary>
		/// There are sixteen positional parameters. Latitude and longitude parts are all doubles,
		/// and easting and northing are both ints, so a swapped pair compiles. For 45° 30' 0" pass
		/// 45.0, 30.0, 0.0. Nothing here folds them into 45.5.
		/// </summary>
		public ANGeographicLocation(DateTime? universalTimeEntry, double? latitudeDegree, double latitudeMinute, double latitudeSecond, double? longitudeDegree, double longitudeMinute, double longitudeSecond, double? elevation, ANGeographicCoordinateSystem geodeticDatumCode, string otherGeodeticDatumCode, string utmZone, int utmEasting, int utmNorthing, string referenceText, string otherSystemId, string otherSystemValue)
		{
			// Nothing converts this value to UTC or checks DateTime.Kind; it is stored as given.
			_universalTimeEntry = universalTimeEntry;
			_latitudeDegree = latitudeDegree;
			_latitudeMinute = latitudeMinute;
			_latitudeSecond = latitudeSecond;
			_longitudeDegree = longitudeDegree;
			_longitudeMinute = longitudeMinute;
			_longitudeSecond = longitudeSecond;
			_elevation = elevation;
			_geodeticDatumCode = geodeticDatumCode;
			_otherGeodeticDatumCode = otherGeodeticDatumCode;
			_utmZone = utmZone;
			_utmEasting = utmEasting;
			_utmNorthing = utmNorthing;
			_referenceText = referenceText;
			_otherSystemId = otherSystemId;
			_otherSystemValue = otherSystemValue;
		}

		public DateTime? UniversalTimeEntry { get { return _universalTimeEntry; } set { _universalTimeEntry = value; } }
		public double? LatitudeDegree { get { return _latitudeDegree; } set { _latitudeDegree = value; } }
		public double LatitudeMinute { get { return _latitudeMinute; } set { _latitudeMinute = value; } }
		public double LatitudeSecond { get { return _latitudeSecond; } set { _latitudeSecond = value; } }
		public double? LongitudeDegree { get { return _longitudeDegree; } set { _longitudeDegree = value; } }
		public double LongitudeMinute { get { return _longitudeMinute; } set { _longitudeMinute = value; } }
		public double LongitudeSecond { get { return _longitudeSecond; } set { _longitudeSecond = value; } }
		public double? Elevation { get { return _elevation; } set { _elevation = value; } }
		public ANGeographicCoordinateSystem GeodeticDatumCode { get { return _geodeticDatumCode; } set { _geodeticDatumCode = value; } }
		public string OtherGeodeticDatumCode { get { return _otherGeodeticDatumCode; } set { _otherGeodeticDatumCode = value; } }
		public string UtmZone { get { return _utmZone; } set { _utmZone = value; } }
		public int UtmEasting { get { return _utmEasting; } set { _utmEasting = value; } }
		public int UtmNorthing { get { return _utmNorthing; } set { _utmNorthing = value; } }
		public string ReferenceText { get { return _referenceText; } set { _referenceText = value; } }
		public string OtherSystemId { get { return _otherSystemId; } set { _otherSystemId = value; } }
		public string OtherSystemValue { get { return _otherSystemValue; } set { _otherSystemValue = value; } }
	}
}
