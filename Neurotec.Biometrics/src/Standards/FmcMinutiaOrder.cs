/*
 * Bit flags that describe how minutiae are ordered, passed to every FMCard read and write.
 */
using System;

namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	[Flags]
	[Obsolete("Use FmcrMinutiaOrder instead.")]
	public enum FmcMinutiaOrder
	{
		None = 0,
		Ascending = 1,
		Descending = 2,
		CartesianXY = 4,
		CartesianYX = 8,
		/// <summary>
		/// Angle is not a separate bit: 12 equals CartesianXY (4) | CartesianYX (8).
		/// </summary>
		Angle = 12,
		Polar = 16,
		XOrYCoordinateExtension = 32
	}
}
