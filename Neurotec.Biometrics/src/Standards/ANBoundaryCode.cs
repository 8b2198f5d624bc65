/*
 * Boundary shape codes: Unspecified is 0, then Circle, Ellipse and Polygon are 1 to 3.
 */
using System;
namespace Neurotec.Biometrics.Standards
{
	[Serializable]
	public enum ANBoundaryCode : int
	{
		Unspecified = 0,
		Circle = 1,
		Ellipse = 2,
		Polygon = 3,
	}
}
