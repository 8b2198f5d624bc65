/*
 * Encoding choice: Traditional (0), Xml (1) or XmlNiem401 (2).
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum BdifEncodingType
	{
		Traditional = 0,
		Xml = 1,
		XmlNiem401 = 2
	}
}
