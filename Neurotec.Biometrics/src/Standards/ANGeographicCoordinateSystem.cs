namespace Neurotec.Biometrics.Standards
{
	/// <summary>
	/// Unspecified is 0 and Other is 255; each datum has a value of its own.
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
		Wgs66 = 20,
		Wgs72 = 21,
		Wgs84 = 22,
		Other = 255
	}
}
