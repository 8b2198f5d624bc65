namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Unspecified is 0 and Other is 255. Several names share one value, so converting a value back
	/// to a name may return any of those names.
	/// </summary>
	[System.Serializable]
	public enum ANGeographicCoordinateSystem
	{
		Unspecified = 0,
		Airy = 1,
		AustralianNational = 2,
		Bessel1841 = 3,
		Bessel1841Namibia = 4,
		Clarke1866 = 5,
		Bessel1880 = 6,
		Everest = 7,
		Fischer1960 = 8,
		Fischer1968 = 9,
		Grs1967 = 10,
		Helmert1906 = 11,
		Hough = 12,
		International = 13,
		Krassovsky = 14,
		ModifiedAiry = 15,
		ModifiedEverest = 16,
		ModifiedFischer1960 = 17,
		SouthAmerican1969 = 18,
		Wgs60 = 19,
		Wgs66 = 18,
		Wgs72 = 19,
		Wgs84 = 18,
		Other = 255
	}
}
