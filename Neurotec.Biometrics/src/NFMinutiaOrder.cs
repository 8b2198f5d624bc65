/*
 * Flag bits for minutia ordering; Angle is CartesianXY | CartesianYX, which is 12, and Matching
 * uses the sign bit.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	[Flags]
	public enum NFMinutiaOrder : int
	{
		None = 0,
		Ascending = 1,
		Descending = 2,
		CartesianXY = 4,
		CartesianYX = 8,
		Angle = CartesianXY | CartesianYX,
		Polar = 16,
		Quality = 0x01000000,
		Matching = unchecked((int)0x80000000),
	}
}
