/*
 * Cardinality codes: 1 one-to-one, 2 one-to-many, 3 many-to-many and 0 unspecified.
 */
namespace Neurotec.Biometrics.Standards
{
	[System.Serializable]
	public enum ANSrnCardinality
	{
		Unspecified = 0,
		OneToOne = 1,
		OneToMany = 2,
		ManyToMany = 3
	}
}
