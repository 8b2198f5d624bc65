namespace Neurotec.Biometrics.Standards
{
	public partial struct ANSegmentGeographicLocation
	{
		/// <summary>
		/// Sets GeodeticDatumCode.
		/// </summary>
		/// <param name="value">Geographic coordinate system used for capture.</param>
		/// <param name="otherValue">If value is <see cref="ANGeographicCoordinateSystem.Other"/>, sets the geographic coordinate system that is not listed in <see cref="ANRevisionSupport.GeographicCoordinateSystemMapping"/>.</param>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="value"/> is equal to <see cref="ANGeographicCoordinateSystem.Other"/> and <paramref name="otherValue"/> is null or empty or <paramref name="value"/> is different from <see cref="ANGeographicCoordinateSystem.Other"/> and <paramref name="otherValue"/> is not null.</exception>
		public void SetGeodeticDatumCode(ANGeographicCoordinateSystem value, string otherValue)
		{
			// Other needs a non-empty companion string, and any other code needs null. An empty
			// string with a listed code is still rejected, because only null passes.
			if ((value != ANGeographicCoordinateSystem.Other && otherValue != null) ||
				(value == ANGeographicCoordinateSystem.Other && (otherValue == null || otherValue.Length == 0)))
			{
				throw new System.ArgumentOutOfRangeException();
			}

			// Both fields are assigned together, and only after the check, so a rejected call
			// leaves the previous pair untouched.
			_geodeticDatumCode = value;
			_otherGeodeticDatumCode = otherValue;
		}
	}
}
