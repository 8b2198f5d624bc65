using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct ANSegmentGeographicLocation_
	{
		public IntPtr hSegmentIdentifierList;

		public IntPtr hCellPhoneTowerCode;

		/// <summary>
		/// hasLatitude governs only latitudeDegree in these conversions; the minute and second
		/// fields are copied in both directions whatever the flag says, and hasLongitude works the
		/// same way.
		/// </summary>
		public bool hasLatitude;

		public double latitudeDegree;

		public double latitudeMinute;

		public double latitudeSecond;

		public bool hasLongitude;

		public double longitudeDegree;

		public double longitudeMinute;

		public double longitudeSecond;

		public bool hasElevation;

		public double elevation;

		public ANGeographicCoordinateSystem geodeticDatumCode;

		public IntPtr hOtherGeodeticDatumCode;

		public IntPtr hUtmZone;

		public int utmEasting;

		public int utmNorthing;

		public IntPtr hReferenceText;

		public IntPtr hOtherSystemId;

		public IntPtr hOtherSystemValue;

		[DllImport("NBiometrics")]
		private static extern int ANSegmentGeographicLocationCreateInternal(HNObject hSegmentIdentifierList, HNString hCellPhoneTowerCode, bool hasLatitude, double latitudeDegree, double latitudeMinute, double latitudeSecond, bool hasLongitude, double longitudeDegree, double longitudeMinute, double longitudeSecond, bool hasElevation, double elevation, ANGeographicCoordinateSystem geodeticDatumCode, HNString hOtherGeodeticDatumCode, HNString hUtmZone, int utmEasting, int utmNorthing, HNString hReferenceText, HNString hOtherSystemId, HNString hOtherSystemValue, out ANSegmentGeographicLocation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANSegmentGeographicLocationDispose(in ANSegmentGeographicLocation_ value);

		public static ANSegmentGeographicLocation ToStruct(ref ANSegmentGeographicLocation_ value)
		{
			using (NArray segmentIdentifierList = NObject.FromHandle<NArray>(value.hSegmentIdentifierList, false, false))
			{
				uint[] sSegmentIdentifierList;
				// A null wrapper gives a null identifier list rather than an empty array;
				// identifiers are read as 32-bit values, unlike the 16-bit track lists used by the
				// diary structs.
				if (segmentIdentifierList is not null)
				{
					sSegmentIdentifierList = segmentIdentifierList.ToUInt32Array();
				}
				else
				{
					sSegmentIdentifierList = null;
				}
				string sCellPhoneTowerCode = new HNString(value.hCellPhoneTowerCode, false).ToString();
				// Only the degree becomes nullable: with hasLatitude false and latitudeMinute 30,
				// the result has a null LatitudeDegree but still a minute of 30.
				double? latitudeDegree = value.hasLatitude ? ((double?)value.latitudeDegree) : null;
				double latitudeMinute = value.latitudeMinute;
				double latitudeSecond = value.latitudeSecond;
				double? longitudeDegree = value.hasLongitude ? ((double?)value.longitudeDegree) : null;
				double longitudeMinute = value.longitudeMinute;
				double longitudeSecond = value.longitudeSecond;
				// Elevation has no minute or second parts, so its flag decides the whole value.
				double? elevation = value.hasElevation ? ((double?)value.elevation) : null;
				ANGeographicCoordinateSystem geodeticDatumCode = value.geodeticDatumCode;
				string sOtherGeodeticDatumCode = new HNString(value.hOtherGeodeticDatumCode, false).ToString();
				string sUtmZone = new HNString(value.hUtmZone, false).ToString();
				int utmEasting = value.utmEasting;
				int utmNorthing = value.utmNorthing;
				string sReferenceText = new HNString(value.hReferenceText, false).ToString();
				string sOtherSystemId = new HNString(value.hOtherSystemId, false).ToString();
				string sOtherSystemValue = new HNString(value.hOtherSystemValue, false).ToString();
				return new ANSegmentGeographicLocation(sSegmentIdentifierList, sCellPhoneTowerCode, latitudeDegree, latitudeMinute, latitudeSecond, longitudeDegree, longitudeMinute, longitudeSecond, elevation, geodeticDatumCode, sOtherGeodeticDatumCode, sUtmZone, utmEasting, utmNorthing, sReferenceText, sOtherSystemId, sOtherSystemValue);
			}
		}

		public static void Create(ANSegmentGeographicLocation value, out ANSegmentGeographicLocation_ v)
		{
			using (NStringWrapper cellPhoneTowerCode = new NStringWrapper(value.CellPhoneTowerCode))
			using (NStringWrapper otherGeodeticDatumCode = new NStringWrapper(value.OtherGeodeticDatumCode))
			using (NStringWrapper utmZone = new NStringWrapper(value.UtmZone))
			using (NStringWrapper referenceText = new NStringWrapper(value.ReferenceText))
			using (NStringWrapper otherSystemId = new NStringWrapper(value.OtherSystemId))
			using (NStringWrapper otherSystemValue = new NStringWrapper(value.OtherSystemValue))
			using (NArray segmentIdentifierList = NArray.FromArray(value.SegmentIdentifierList))
			{
				// An absent degree is sent as 0.0 with its flag false, so only the flag
				// distinguishes an absent latitude from a latitude of 0.0 degrees.
				bool hasLatitude = value.LatitudeDegree != null;
				double latitudeDegree = value.LatitudeDegree != null ? value.LatitudeDegree.Value : 0.0;
				bool hasLongitude = value.LongitudeDegree != null;
				double longitudeDegree = value.LongitudeDegree != null ? value.LongitudeDegree.Value : 0.0;
				bool hasElevation = value.Elevation != null;
				// An absent elevation is likewise sent as 0 with hasElevation false. Minutes and
				// seconds go through as given even when their degree is null, which matches what
				// ToStruct reads back.
				NResult.Check(ANSegmentGeographicLocationCreateInternal(NArray.ToHandle(segmentIdentifierList), (HNString)cellPhoneTowerCode, hasLatitude, latitudeDegree, value.LatitudeMinute, value.LatitudeSecond, hasLongitude, longitudeDegree, value.LongitudeMinute, value.LongitudeSecond, hasElevation, value.Elevation != null ? value.Elevation.Value : 0, value.GeodeticDatumCode, (HNString)otherGeodeticDatumCode, (HNString)utmZone, value.UtmEasting, value.UtmNorthing, (HNString)referenceText, (HNString)otherSystemId, (HNString)otherSystemValue, out v));
			}
		}

		public static void Dispose(ref ANSegmentGeographicLocation_ value)
		{
			NResult.Check(ANSegmentGeographicLocationDispose(in value));
		}
	}
}
