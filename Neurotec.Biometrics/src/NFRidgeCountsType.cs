/*
 * Ridge count layouts; each WithIndexes member adds 4 to its base value, giving 5 and 6.
 */
using System;

namespace Neurotec.Biometrics
{
	[Serializable]
	public enum NFRidgeCountsType : int
	{
		None = 0x00,
		FourNeighbors = 1,
		EightNeighbors = 2,
		FourNeighborsWithIndexes = FourNeighbors + 4,
		EightNeighborsWithIndexes = EightNeighbors + 4,
		Unspecified = 132,
	}
}
