namespace Neurotec.Biometrics.Standards
{
	using System;
	using System.Runtime.InteropServices;
	using Neurotec;
	using Neurotec.Interop;

	[Serializable]
	public partial struct ANSegmentGeographicLocation
	{
		/// <summary>
		/// Every record in this group starts with the segment identifier list. It ties the record's
		/// values to the voice segments they describe.
		/// </summary>
		private uint[] _segmentIdentifierList;
		private string _cellPhoneTowerCode;
		/// <summary>
		/// Each has flag says whether the nullable value next to it is set. The getter reads the
		/// flag, not the nullable itself.
		/// </summary>
		private bool _hasLatitude;
		private double? _latitudeDegree;
		private double _latitudeMinute;
		private double _latitudeSecond;
		private bool _hasLongitude;
		private double? _longitudeDegree;
		private double _longitudeMinute;
		private double _longitudeSecond;
		private bool _hasElevation;
		private double? _elevation;
		/// <summary>
		/// Has no public setter, so the code and its companion string are only changed together
		/// through SetGeodeticDatumCode or the constructor.
		/// </summary>
		private ANGeographicCoordinateSystem _geodeticDatumCode;
		private string _otherGeodeticDatumCode;
		private string _utmZone;
		private int _utmEasting;
		private int _utmNorthing;
		private string _referenceText;
		private string _otherSystemId;
		private string _otherSystemValue;

		/// <summary>
		/// Asks the native library for the handle of the matching native type. The int result is
		/// the native status code.
		/// </summary>
		[DllImport("NBiometrics", EntryPoint = "ANSegmentGeographicLocationTypeOf")]
		private static extern int ANSegmentGeographicLocationTypeOf(out HNObject hValue);

		/// <summary>
		/// Registers this struct with its interop twin ANSegmentGeographicLocation_ so values can
		/// be converted to and from the native type. Being a static constructor, it runs once
		/// before the first use of the struct.
		/// </summary>
		static ANSegmentGeographicLocation()
		{
			NTypeMap.AddDisposable(new NObject.GetObjectPlain(ANSegmentGeographicLocationTypeOf),
				typeof(ANSegmentGeographicLocation),
				typeof(Standards.Interop.ANSegmentGeographicLocation_));
		}

		/// <summary>
		/// The true argument is passed on to NObject.GetObject with the handle from
		/// ANSegmentGeographicLocationTypeOf.
		/// </summary>
		public static NType NativeType { get { return NObject.GetObject<NType>(ANSegmentGeographicLocationTypeOf, true); } }

		/// <summary>
		/// This constructor skips the SetGeodeticDatumCode check, so an Other code with a null
		/// companion, or a listed code with a non-null companion, is stored as given.
		/// </summary>
		public ANSegmentGeographicLocation(uint[] segmentIdentifierList, string cellPhoneTowerCode, double? latitudeDegree, double latitudeMinute, double latitudeSecond, double? longitudeDegree, double longitudeMinute, double longitudeSecond, double? elevation, Neurotec.Biometrics.Standards.ANGeographicCoordinateSystem geodeticDatumCode, string otherGeodeticDatumCode, string utmZone, int utmEasting, int utmNorthing, string referenceText, string otherSystemId, string otherSystemValue)
		{
			this._segmentIdentifierList = segmentIdentifierList;
			this._cellPhoneTowerCode = cellPhoneTowerCode;
			// A null degree clears the has flag. The minute and second are still stored as given,
			// though the getters of those parts do not look at the flag.
			this._hasLatitude = latitudeDegree.HasValue;
			this._latitudeDegree = latitudeDegree.HasValue ? latitudeDegree.Value : default(double?);
			this._latitudeMinute = latitudeMinute;
			this._latitudeSecond = latitudeSecond;
			this._hasLongitude = longitudeDegree.HasValue;
			this._longitudeDegree = longitudeDegree.HasValue ? longitudeDegree.Value : default(double?);
			this._longitudeMinute = longitudeMinute;
			this._longitudeSecond = longitudeSecond;
			this._hasElevation = elevation.HasValue;
			this._elevation = elevation.HasValue ? elevation.Value : default(double?);
			this._geodeticDatumCode = geodeticDatumCode;
			this._otherGeodeticDatumCode = otherGeodeticDatumCode;
			this._utmZone = utmZone;
			this._utmEasting = utmEasting;
			this._utmNorthing = utmNorthing;
			this._referenceText = referenceText;
			this._otherSystemId = otherSystemId;
			this._otherSystemValue = otherSystemValue;
		}
		/// <summary>
		/// Gets segment identifier list.
		/// </summary>
		public uint[] SegmentIdentifierList
		{
			get
			{
				return this._segmentIdentifierList;
			}
			set
			{
			    this._segmentIdentifierList = value;
			}
		}

		/// <summary>
		/// Gets an optional Cell Phone Tower code. Shall be numeric.
		/// </summary>
		public string CellPhoneTowerCode
		{
			get
			{
				return this._cellPhoneTowerCode;
			}
			set
			{
			    this._cellPhoneTowerCode = value;
			}
		}

		/// <summary>
		/// Gets or sets the latitude degree, null indicates that value not set. Latitude.
		/// </summary>
		public double? LatitudeDegree
		{
			get
			{
				// The flag decides the result, so a degree field left set while the flag is false
				// is never seen.
				if (!this._hasLatitude) return null;
				return this._latitudeDegree;
			}
			set
			{
			    if (value.HasValue)
			    {
			        this._hasLatitude = true;
			        this._latitudeDegree = value.Value;
			    }
			    else
			    {
			        this._hasLatitude = false;
			        // Clearing stores 0 and drops the flag. Reading this back gives null, not 0.
			        this._latitudeDegree = 0;
			    }
			}
		}

		/// <summary>
		/// Gets the latitude minute. Latitude Minute.
		/// </summary>
		public double LatitudeMinute
		{
			get
			{
				return this._latitudeMinute;
			}
			set
			{
			    this._latitudeMinute = value;
			}
		}

		/// <summary>
		/// Gets the latitude second. Latitude Second.
		/// </summary>
		public double LatitudeSecond
		{
			get
			{
				return this._latitudeSecond;
			}
			set
			{
			    this._latitudeSecond = value;
			}
		}

		/// <summary>
		/// Gets or sets the longitude degree, null indicates that value not set. Longitude.
		/// </summary>
		public double? LongitudeDegree
		{
			get
			{
				// Same flag rule as latitude: a false flag makes the getter return null whatever
				// the stored degree is.
				if (!this._hasLongitude) return null;
				return this._longitudeDegree;
			}
			set
			{
			    if (value.HasValue)
			    {
			        this._hasLongitude = true;
			        this._longitudeDegree = value.Value;
			    }
			    else
			    {
			        this._hasLongitude = false;
			        // Resets to 0 with the flag off, so a cleared longitude reads back as null.
			        this._longitudeDegree = 0;
			    }
			}
		}

		/// <summary>
		/// Gets the longitude minute. Longitude Minute measured to the significant digits indicated in the quality parameter.
		/// </summary>
		public double LongitudeMinute
		{
			get
			{
				return this._longitudeMinute;
			}
			set
			{
			    this._longitudeMinute = value;
			}
		}

		/// <summary>
		/// Gets the longitude second. Longitude Second measured to the significant digits indicated in the quality parameter.
		/// </summary>
		public double LongitudeSecond
		{
			get
			{
				return this._longitudeSecond;
			}
			set
			{
			    this._longitudeSecond = value;
			}
		}

		/// <summary>
		/// Gets or sets Elevation in meters above/below geoid (-500 â‰¤ ELV â‰¤ 9150), null indicates that value not set. <p> </p><p>Shall be omitted if the distance from the geoid (Mean Sea Level) is not known.</p>
		/// </summary>
		public double? Elevation
		{
			get
			{
				// The -500 to 9150 metre range in the summary is not checked here. Any double is
				// stored.
				if (!this._hasElevation) return null;
				return this._elevation;
			}
			set
			{
			    if (value.HasValue)
			    {
			        this._hasElevation = true;
			        this._elevation = value.Value;
			    }
			    else
			    {
			        this._hasElevation = false;
			        // Clearing stores 0 and drops the flag, so the getter returns null rather than
			        // 0.
			        this._elevation = 0;
			    }
			}
		}

		/// <summary>
		/// Gets the geodetic datum code.
		/// </summary>
		public Neurotec.Biometrics.Standards.ANGeographicCoordinateSystem GeodeticDatumCode
		{
			get
			{
				return this._geodeticDatumCode;
			}
		}

		/// <summary>
		/// Gets the other geodetic datum code.
		/// </summary>
		public string OtherGeodeticDatumCode
		{
			get
			{
				return this._otherGeodeticDatumCode;
			}
		}

		/// <summary>
		/// Gets or sets Universal Transverse Mercator (UTM) zone (1 â‰¤ ZZ â‰¤ 60). <p> </p><p>Shall be omitted if either UTM Easting or UTM Northing is unknown.</p>
		/// </summary>
		public string UtmZone
		{
			get
			{
				return this._utmZone;
			}
			set
			{
			    this._utmZone = value;
			}
		}

		/// <summary>
		/// Gets or sets Universal Transverse Mercator (UTM) Easting in meters from center of zone. <p> </p><p>Shall be omitted if the UTM zone is not known.</p>
		/// </summary>
		public int UtmEasting
		{
			get
			{
				return this._utmEasting;
			}
			set
			{
			    this._utmEasting = value;
			}
		}

		/// <summary>
		/// Gets or sets Universal Transverse Mercator (UTM) Northing in meters from center of zone. <p> </p><p>Shall be omitted if the UTM zone is not known.</p>
		/// </summary>
		public int UtmNorthing
		{
			get
			{
				return this._utmNorthing;
			}
			set
			{
			    this._utmNorthing = value;
			}
		}

		/// <summary>
		/// Gets the optional reference text that provides a free text description of the geographic location.
		/// </summary>
		public string ReferenceText
		{
			get
			{
				return this._referenceText;
			}
			set
			{
			    this._referenceText = value;
			}
		}

		/// <summary>
		/// Gets the optional other system id.
		/// </summary>
		public string OtherSystemId
		{
			get
			{
				return this._otherSystemId;
			}
			set
			{
			    this._otherSystemId = value;
			}
		}

		/// <summary>
		/// Gets the value used for the other geographic location system.
		/// </summary>
		public string OtherSystemValue
		{
			get
			{
				return this._otherSystemValue;
			}
			set
			{
			    this._otherSystemValue = value;
			}
		}
	}
}
