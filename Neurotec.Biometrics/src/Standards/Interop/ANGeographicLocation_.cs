/*
 * Moves geographic location records between the managed ANGeographicLocation, whose optional parts
 * are nullable, and a native struct that pairs each optional part with a has flag. Create turns
 * each nullable into a flag plus a filler value and calls the extended native constructor.
 * ToStruct reverses this, turning every value whose flag is false into null. Minutes, seconds, UTM
 * figures, the geodetic code and the strings are copied as they are. Dispose passes the struct to
 * the native dispose function.
 */
using System;
using System.Runtime.InteropServices;
using Neurotec.Interop;

namespace Neurotec.Biometrics.Standards.Interop
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct ANGeographicLocation_
	{
		/// <summary>
		/// This is a flag-and-value pair. When the flag is false, ToStruct ignores the value field
		/// and returns null.
		/// </summary>
		public bool hasUniversalTimeEntry;
		public long universalTimeEntry;

		public bool hasLatitude;

		/// <summary>
		/// Minutes and seconds are not guarded by hasLatitude or hasLongitude, so they survive a
		/// round trip even when the degree is absent.
		/// </summary>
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
		private static extern int ANGeographicLocationCreateNEx(
			bool hasUniversalTimeEntry,
			long universalTimeEntry,
			bool hasLatitude,
			double latitudeDegree,
			double latitudeMinute,
			double latitudeSecond,
			bool hasLongitude,
			double longitudeDegree,
			double longitudeMinute,
			double longitudeSecond,
			bool hasElevation,
			double elevation,
			ANGeographicCoordinateSystem geodeticDatumCode,
			[In] HNString hOtherGeodeticDatumCode,
			[In] HNString hUtmZone,
			int utmEasting,
			int utmNorthing,
			[In] HNString hReferenceText,
			[In] HNString hOtherSystemId,
			[In] HNString hOtherSystemValue,
			[Out] out ANGeographicLocation_ value);

		[DllImport("NBiometrics")]
		private static extern int ANGeographicLocationDispose(
			[In] ref ANGeographicLocation_ value);

		public static ANGeographicLocation ToStruct(ref ANGeographicLocation_ value)
		{
			// The ticks are read as UTC, whatever Kind the caller originally supplied.
			DateTime? universalTimeEntry = value.hasUniversalTimeEntry ? new DateTime(value.universalTimeEntry, DateTimeKind.Utc) : (DateTime?)null;
			double? latitudeDegree = value.hasLatitude ? value.latitudeDegree : (double?)null;
			// For example, hasLatitude false with latitudeMinute 30 gives LatitudeDegree null but
			// LatitudeMinute 30.
			double latitudeMinute = value.latitudeMinute;
			double latitudeSecond = value.latitudeSecond;
			double? longitudeDegree = value.hasLongitude ? value.longitudeDegree : (double?)null;
			double longitudeMinute = value.longitudeMinute;
			double longitudeSecond = value.longitudeSecond;
			double? elevation = value.hasElevation ? value.elevation : (double?)null;
			return new ANGeographicLocation(
				universalTimeEntry,
				latitudeDegree,
				latitudeMinute,
				latitudeSecond,
				longitudeDegree,
				longitudeMinute,
				longitudeSecond,
				elevation,
				value.geodeticDatumCode,
				new HNString(value.hOtherGeodeticDatumCode, false).ToString(),
				new HNString(value.hUtmZone, false).ToString(),
				value.utmEasting,
				value.utmNorthing,
				new HNString(value.hReferenceText, false).ToString(),
				new HNString(value.hOtherSystemId, false).ToString(),
				new HNString(value.hOtherSystemValue, false).ToString());
		}

		public static void Create(ANGeographicLocation value, out ANGeographicLocation_ v)
		{
			// All five string wrappers stay alive until the native call returns.
			using (NStringWrapper m_OtherGeodeticDatumCode = new NStringWrapper(value.OtherGeodeticDatumCode))
			using (NStringWrapper m_UtmZone = new NStringWrapper(value.UtmZone))
			using (NStringWrapper m_ReferenceText = new NStringWrapper(value.ReferenceText))
			using (NStringWrapper m_OtherSystemId = new NStringWrapper(value.OtherSystemId))
			using (NStringWrapper m_OtherSystemValue = new NStringWrapper(value.OtherSystemValue))
			{
				// An absent time is sent as -1 ticks, and absent degrees and elevation are sent as
				// 0, each with its flag false. For example, LatitudeDegree null gives hasLatitude
				// false and latitudeDegree 0. ToStruct then returns null because the flag decides,
				// not the 0.
				bool hasUniversalTimeEntry = value.UniversalTimeEntry.HasValue ? true : false;
				long universalTimeEntry = !value.UniversalTimeEntry.HasValue ? -1 : value.UniversalTimeEntry.Value.Ticks;
				bool hasLatitude = value.LatitudeDegree.HasValue ? true : false;
				double latitudeDegree = value.LatitudeDegree.HasValue ? value.LatitudeDegree.Value : 0;
				bool hasLongitude = value.LongitudeDegree.HasValue ? true : false;
				double longitudeDegree = value.LongitudeDegree.HasValue ? value.LongitudeDegree.Value : 0;
				bool hasElevation = value.Elevation.HasValue ? true : false;
				// The parameters follow the struct's field order, with each flag placed before the
				// value it guards. The elevation filler is computed inline instead of in a local.
				NResult.Check(ANGeographicLocationCreateNEx(
					hasUniversalTimeEntry,
					universalTimeEntry,
					hasLatitude,
					latitudeDegree,
					value.LatitudeMinute,
					value.LatitudeSecond,
					hasLongitude,
					longitudeDegree,
					value.LongitudeMinute,
					value.LongitudeSecond,
					hasElevation,
					value.Elevation.HasValue ? value.Elevation.Value : 0,
					value.GeodeticDatumCode,
					m_OtherGeodeticDatumCode,
					m_UtmZone,
					value.UtmEasting,
					value.UtmNorthing,
					m_ReferenceText,
					m_OtherSystemId,
					m_OtherSystemValue,
					out v));
			}
		}

		public static void Dispose(ref ANGeographicLocation_ value)
		{
			NResult.Check(ANGeographicLocationDispose(ref value));
		}
	}
}
